/*
 * Base for every problem generator. Subclasses override GetResult to draw one random expression
 * tree, or return null when a draw breaks a constraint. Generate keeps calling GetResult until
 * ReqNumber distinct problem strings exist. Each accepted string is also appended to a shared list
 * under a lock, so several items can fill that list in parallel. The digit helpers split numbers
 * into decimal digits, least significant first, and count the carries or borrows that a written
 * column calculation would need.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;

namespace Bellanex.MentalArithmetic
{
    public class ArithItem
    {
        /// <summary>
        /// How many distinct problems Generate must produce for this item.
        /// </summary>
        public int ReqNumber;
        /// <summary>
        /// Passed to ArithItemResult.GetString; when true, every nested operation is bracketed
        /// regardless of precedence.
        /// </summary>
        public bool ForceBracket = true;

        public virtual ArithItemResult GetResult(CancellationToken token)
        {
            throw new Exception("not impl");
        }

        /// <summary>
        /// Loops until ReqNumber unique strings are collected, discarding and redrawing null
        /// results. If no draw can satisfy the constraints, the loop runs until the token is
        /// cancelled.
        /// </summary>
        public List<string> Generate(List<string> glis, CancellationToken token, Action<int, int> prog)
        {
            List<string> res = new List<string>();
            while (res.Count < ReqNumber)
            {
                if(token.IsCancellationRequested)
                {
                    throw new OperationCanceledException();
                }
                var result = GetResult(token);
                if (result != null)
                {
                    string retstr = result.GetString(ForceBracket, token) + " =";
                    // Duplicates are checked only within this item's own list, using an ordinal
                    // comparison, so two items may still add the same string to glis.
                    if (res.Find(x => string.CompareOrdinal(x, retstr) == 0) == null)
                    {
                        res.Add(retstr);
                        // glis is shared with other items running concurrently, so additions lock
                        // the list itself; Generator takes the same lock when reading Count.
                        lock (glis)
                        {
                            glis.Add(retstr);
                        }
                        // Exceptions from the progress callback are swallowed so that reporting
                        // cannot stop generation.
                        try
                        {
                            prog?.Invoke(res.Count,ReqNumber);
                        }
                        catch
                        {

                        }
                    }
                }
            }
            return res;
        }

        public virtual string Text { get; }

        public virtual string Description { get; }

        /// <summary>
        /// Returns decimal digits least significant first, e.g. 305 gives [5,0,3]; zero and
        /// negative values give an empty list.
        /// </summary>
        protected List<byte> GetBCDBytes(int value)
        {
            List<byte> lis = new List<byte>();
            while (value > 0)
            {
                int rept = value % 10;
                value /= 10;
                lis.Add((byte)rept);
            }
            return lis;
        }

        /// <summary>
        /// Adds column by column as on paper, counting each column whose digit sum plus incoming
        /// carry exceeds 9. The shorter number is padded with zeros, and the loop ends once both
        /// digit lists are exhausted, so a carry out of the top column is counted but adds no new
        /// column.
        /// </summary>
        public int CarryNumForAdd(int a1, int a2)
        {
            var l1 = GetBCDBytes(a1);
            var l2 = GetBCDBytes(a2);
            int carrynum = 0;
            int carry = 0;
            int i = 0;
            while (true)
            {
                bool isover = true;
                int sum = 0;
                if (l1.Count > i)
                {
                    sum = l1[i];
                    isover = false;
                }
                int sum2 = 0;
                if (l2.Count > i)
                {
                    sum2 = l2[i];
                    isover = false;
                }
                if (isover)
                {
                    break;
                }
                int r = sum + sum2 + carry;
                if (r > 9)
                {
                    carry = 1;
                    carrynum++;
                }
                else
                {
                    carry = 0;
                }
                i++;
            }
            return carrynum;
        }

        /// <summary>
        /// Counts borrows for a1 - a2 column by column: a column borrows when its top digit is
        /// smaller than the bottom digit plus the previous borrow. e.g. 52 - 38: 2 &lt; 8 borrows,
        /// then 5 &lt; 3+1 is false, giving 1.
        /// </summary>
        public int BorrowNumForSub(int a1, int a2)
        {
            var l1 = GetBCDBytes(a1);
            var l2 = GetBCDBytes(a2);
            int borrownum = 0;
            int borrow = 0;
            int i = 0;
            while (true)
            {
                bool isover = true;
                int sum = 0;
                if (l1.Count > i)
                {
                    sum = l1[i];
                    isover = false;
                }
                int sum2 = 0;
                if (l2.Count > i)
                {
                    sum2 = l2[i];
                    isover = false;
                }
                if (isover)
                {
                    break;
                }
                if (sum < sum2 + borrow)
                {
                    borrow = 1;
                    borrownum++;
                }
                else
                {
                    borrow = 0;
                }

                i++;
            }
            return borrownum;
        }

        /// <summary>
        /// When a2 is below 10 it is the multiplier and each digit of a1 is multiplied by it;
        /// otherwise the digits of a2 are paired with those of a1. A column counts when its product
        /// plus carry exceeds 9. e.g. 47 × 3: 7×3=21 carries 2, then 4×3+2=14 carries, giving 2.
        /// </summary>
        public int CarryNumForMultiple(int a1, int a2)
        {
            // 一位数的因数(l2)乘另一个因数的每一位
            var l1 = GetBCDBytes(a2 < 10 ? a1 : a2);
            var l2 = GetBCDBytes(a2 < 10 ? a2 : a1);
            int carrynum = 0;
            int carry = 0;
            int i = 0;
            while (true)
            {
                bool isover = true;
                int sum = 0;
                if (l1.Count > i)
                {
                    sum = l1[i];
                    isover = false;
                }
                // A one-digit multiplier is reused for every column; a longer list is read
                // position by position instead.
                int sum2 = l2.Count == 1 ? l2[0] : 0;
                if (l2.Count > i)
                {
                    sum2 = l2[i];
                    isover = false;
                }
                if (isover)
                {
                    break;
                }
                int r = sum * sum2 + carry;
                if (r > 9)
                {
                    carry = r / 10;
                    carrynum++;
                }
                else
                {
                    carry = 0;
                }
                i++;
            }
            return carrynum;
        }

    }
}
