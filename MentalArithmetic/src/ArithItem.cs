/*
 * Base class for problem generators: each subclass overrides GenerateOne to build one problem
 * string, or returns null to reject a draw. Get calls GenerateOne repeatedly until ReqNumber
 * problems are accepted. The class also provides digit-wise counters for addition carries,
 * subtraction borrows and multiplication carries, which subclasses use as filters. Each counter
 * first splits its operands into decimal digits, lowest digit first.
 */
using System;
using System.Collections.Generic;

namespace MentalArithmetic
{
    public class ArithItem
    {
        /// <summary>
        /// Number of problem strings that Get returns.
        /// </summary>
        public int ReqNumber;
        protected Random _Random;	// 随机数
            
        public virtual string Text { get; }
        public virtual string Description { get; }

        public ArithItem()
        {
            _Random = new Random();
        }

        public virtual string GenerateOne()
        {
            throw new Exception("not impl");
        }

        /// <summary>
        /// Returns only after collecting ReqNumber non-null results; each null from GenerateOne is
        /// dropped and another attempt is made. A ReqNumber of zero or less yields an empty list.
        /// </summary>
        public List<string> Get()
        {
            List<string> ret = new List<string>();
            while (ret.Count < ReqNumber)
            {
                string one = GenerateOne();
                if (one != null)
                {
                    ret.Add(one);
                }
            }
            return ret;
        }

        /// <summary>
        /// Splits value into decimal digits, least significant first, so 305 gives [5, 0, 3]. Zero
        /// or a negative value gives an empty list.
        /// </summary>
        protected List<byte> GetBCDBytes(int value)
        {
            List<byte> ret = new List<byte>();
            while (value > 0)
            {
                int onebyte = value % 10;
                value /= 10;
                ret.Add((byte)onebyte);
            }
            return ret;
        }

        public int CarryNumForAdd(int a1, int a2)
        {
            List<byte> val1 = GetBCDBytes(a1);
            List<byte> val2 = GetBCDBytes(a2);

            int bitnum = 0;
            int carry = 0;
            int i = 0;
            // Walks digit positions until both operands run out, treating missing digits as 0. A
            // column counts when its two digits plus the incoming carry exceed 9; for 58 + 67,
            // 8+7=15 counts 1, then 5+6+1=12 counts 2.
            while (true)
            {
                bool end = true;
                byte b1 = 0;
                if (val1.Count > i)
                {
                    b1 = val1[i];
                    end = false;
                }
                byte b2 = 0;
                if (val2.Count > i)
                {
                    b2 = val2[i];
                    end = false;
                }
                if (end)
                    break;
                if (b1 + b2 + carry > 9)
                {
                    carry = 1;
                    bitnum++;
                }
                else
                    carry = 0;
                i++;
            }
            return bitnum;
        }

        //叫减法
        public int BorrowNumForSub(int a1, int a2)
        {
            List<byte> val1 = GetBCDBytes(a1);
            List<byte> val2 = GetBCDBytes(a2);

            int bitnum = 0;
            int carry = 0;
            int i = 0;
            while (true)
            {
                bool end = true;
                byte b1 = 0;
                if (val1.Count > i)
                {
                    b1 = val1[i];
                    end = false;
                }
                byte b2 = 0;
                if (val2.Count > i)
                {
                    b2 = val2[i];
                    end = false;
                }
                if (end)
                    break;
                // A column borrows when the minuend digit is below the subtrahend digit plus the
                // previous borrow. For 52 - 38, 2 < 8 borrows, then 5 < 3+1 does not, giving 1.
                if (b1 < b2 + carry)
                {
                    carry = 1;
                    bitnum++;
                }
                else
                    carry = 0;
                i++;
            }
            return bitnum;
        }
        public int CarryNumForMultiple(int a1, int a2)
        {
            // 一位数的因数(val2)乘另一个因数的每一位
            List<byte> val1 = GetBCDBytes(a2 < 10 ? a1 : a2);
            List<byte> val2 = GetBCDBytes(a2 < 10 ? a2 : a1);

            int bitnum = 0;
            int carry = 0;
            int i = 0;
            while (true)
            {
                bool end = true;
                byte b1 = 0;
                if (val1.Count > i)
                {
                    b1 = val1[i];
                    end = false;
                }
                // The single-digit factor's only digit is reused against every digit of the other
                // factor, and the carry is the tens part of each partial product. For 47 × 6,
                // 7×6=42 counts 1 with carry 4, then 4×6+4=28 counts 2.
                byte b2 = val2.Count == 1 ? val2[0] : (byte)0;
                if (val2.Count > i)
                {
                    b2 = val2[i];
                    end = false;
                }
                if (end)
                    break;
                int value = b1 * b2 + carry;
                if (value > 9)
                {
                    carry = value / 10;
                    bitnum++;
                }
                else
                    carry = 0;
                i++;
            }
            return bitnum;
        }
    }
}
