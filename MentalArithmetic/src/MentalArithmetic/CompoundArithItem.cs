/*
 * Builds mixed-operation problems by growing a tree from deep-cloned operator templates. It picks
 * an operator count from OperatorNumRange and starts from one template. It then repeatedly
 * attaches another template to a randomly chosen free number leaf, and finally evaluates the whole
 * tree through the ordinary GetResult chain. A leaf takes the new operator only if their ranges
 * overlap; otherwise RangeMismatch aborts that placement and another template is drawn.
 * TableFlipException signals that a single-use pool ran out, which restarts the whole attempt.
 */
using Force.DeepCloner;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;

namespace Bellanex.MentalArithmetic
{
    /// <summary>
    /// Thrown by SetOperand when the chosen leaf's range cannot hold the new operator's result
    /// range.
    /// </summary>
    class RangeMismatch : Exception
    {
        public RangeMismatch() { }
    }

    /// <summary>
    /// 混合运算
    /// </summary>
    public class CompoundArithItem : ArithItem
    {
        /// <summary>
        /// Min and Max give the half-open range for how many operators a problem gets.
        /// </summary>
        public NumberArithItem OperatorNumRange;
        /// <summary>
        /// When true, each template in AllowedOperator may appear at most once per problem.
        /// </summary>
        public bool OneOperatorOnlyOnce;

        public List<ArithItem> AllowedOperator;

        public override string Text
        {
            get
            {
                return string.Format("混合运算({0}道题)", ReqNumber);
            }
        }

        public override string Description
        {
            get
            {
                var rst = new StringBuilder();
                rst.Append("允许");
                // Adds a symbol for each allowed template of a known operator type, then the
                // operator count range, with its exclusive upper bound shown minus one.
                foreach (var oper in AllowedOperator)
                {
                    if (oper is AddArithItem)
                    {
                        rst.Append("+,");
                    }
                    else if (oper is SubArithItem)
                    {
                        rst.Append("-,");
                    }
                    else if (oper is MultipleArithItem)
                    {
                        rst.Append("×,");
                    }
                    else if (oper is DivideArithItem)
                    {
                        rst.Append("÷,");
                    }
                }
                rst.Append(string.Format("运算符数目:{0}~{1}", OperatorNumRange.Min,OperatorNumRange.Max-1));
                return rst.ToString();
            }
        }

        /// <summary>
        /// Picks a random template, returns a deep clone of it, and reports through outrange the
        /// result range that operator's own constraints allow, e.g. SumMin..SumMax for addition.
        /// With OneOperatorOnlyOnce the pick is removed from availble, and an empty list throws
        /// TableFlipException.
        /// </summary>
        private ArithItem GetNextOperator(List<ArithItem> availble, out NumberArithItem outrange)
        {
            if (OneOperatorOnlyOnce && availble.Count == 0)
            {
                throw new TableFlipException();
            }
            int i = RandomGen.Next(0, availble.Count);
            outrange = null;
            ArithItem ret = null;
            var sit = availble[i];
            if (sit is AddArithItem)
            {
                // Cloning matters because SetOperand writes SubItem into the clone's number
                // leaves; sharing the template would carry one problem's tree into the next.
                var tmp = (sit as AddArithItem).DeepClone();
                outrange = new NumberArithItem
                {
                    Min = tmp.SumMin,
                    Max = tmp.SumMax
                };

                ret = tmp;
            }
            else if (sit is SubArithItem)
            {
                var tmp = (sit as SubArithItem).DeepClone();
                outrange = new NumberArithItem
                {
                    Min = tmp.DifferenceMinNum,
                    Max = tmp.DifferenceMaxNum
                };

                ret = tmp;
            }
            else if (sit is MultipleArithItem)
            {
                var tmp = (sit as MultipleArithItem).DeepClone();
                outrange = new NumberArithItem
                {
                    Min = tmp.ProductMinNum,
                    Max = tmp.ProductMaxNum
                };

                ret = tmp;
            }
            else if (sit is DivideArithItem)
            {
                var tmp = (sit as DivideArithItem).DeepClone();
                outrange = new NumberArithItem
                {
                    Min = tmp.QuotientMinNum,
                    Max = tmp.QuotientMaxNum
                };

                ret = tmp;
            }
            if (OneOperatorOnlyOnce)
            {
                availble.RemoveAt(i);
            }
            return ret;
        }

        /// <summary>
        /// Walks the tree depth first, left operand before right, counting free number leaves, i.e.
        /// those without SubItem; nidx is how many free leaves remain to skip. At the leaf where
        /// nidx is 0, it attaches newitem as that leaf's SubItem and returns -1, which stops the
        /// walk. Otherwise it returns the remaining count. e.g. with leaves A, B, C and nidx 1: A
        /// decrements nidx to 0, and B receives newitem.
        /// </summary>
        private int SetOperand(ArithItem item, int nidx, ArithItem newitem, NumberArithItem outrang)
        {
            if (item is AddArithItem)
            {
                var tmp = item as AddArithItem;
                nidx = SetOperand(tmp.Addend, nidx, newitem,outrang);
                if (nidx == -1)
                {
                    return nidx;
                }
                nidx = SetOperand(tmp.Addor, nidx, newitem, outrang);
            }
            else if (item is SubArithItem)
            {
                var tmp = item as SubArithItem;
                nidx = SetOperand(tmp.Minuend, nidx, newitem, outrang);
                if (nidx == -1)
                {
                    return nidx;
                }
                nidx = SetOperand(tmp.Subtrahend, nidx, newitem, outrang);
            }
            else if (item is MultipleArithItem)
            {
                var tmp = item as MultipleArithItem;
                nidx = SetOperand(tmp.Multiplicand, nidx, newitem, outrang);
                if (nidx == -1)
                {
                    return nidx;
                }
                nidx = SetOperand(tmp.Multiplier, nidx, newitem, outrang);
            }
            else if (item is DivideArithItem)
            {
                var tmp = item as DivideArithItem;
                nidx = SetOperand(tmp.Divident, nidx, newitem, outrang);
                if (nidx == -1)
                {
                    return nidx;
                }
                nidx = SetOperand(tmp.Dividor, nidx, newitem, outrang);
            }
            else if (item is NumberArithItem)
            {
                var tmp = item as NumberArithItem;
                // A leaf already holding a sub-expression is not a free slot, so the walk descends
                // into it instead.
                if (tmp.SubItem != null)
                {
                    nidx = SetOperand(tmp.SubItem, nidx, newitem, outrang);
                }
                else if (nidx == 0)
                {
                    // Ranges are half-open, so they overlap only if the leaf's Max > outrang.Min
                    // and the leaf's Min < outrang.Max.
                    if (tmp.Max <= outrang.Min)
                    {
                        throw new RangeMismatch();
                    }
                    if (tmp.Min >= outrang.Max)
                    {
                        throw new RangeMismatch();
                    }

                    tmp.SubItem = newitem;
                    nidx = -1;
                }
                else
                {
                    nidx--;
                }

            }
            return nidx;
        }

        public override ArithItemResult GetResult(CancellationToken token)
        {
            if (token.IsCancellationRequested)
            {
                throw new OperationCanceledException();
            }
            while (true)
            {
                try
                {
                    // nc is the total operator count; the first operator is drawn below, so the
                    // loop adds nc - 1 more.
                    var nc = RandomGen.Next(this.OperatorNumRange.Min, this.OperatorNumRange.Max);
                    var avalible = this.AllowedOperator;
                    // A fresh copy lets GetNextOperator remove used templates without touching
                    // AllowedOperator.
                    if (this.OneOperatorOnlyOnce)
                    {
                        avalible = new List<ArithItem>();
                        foreach (var op in this.AllowedOperator)
                        {
                            avalible.Add(op);
                        }
                    }
                    NumberArithItem rg;
                    var itertor = GetNextOperator(avalible, out rg);
                    for (int i = 1; i < nc; )
                    {
                        if (token.IsCancellationRequested)
                        {
                            throw new OperationCanceledException();
                        }
                        var newoper = GetNextOperator(avalible, out rg);
                        // Each placed operator replaces one free leaf with its own two, so with
                        // two-number templates, i operators leave i + 1 free leaves to choose
                        // from.
                        int idx = RandomGen.Next(0, i + 1);
                        try
                        {
                            // i advances only when the operator was actually placed; otherwise the
                            // drawn operator is dropped and another is drawn.
                            if (SetOperand(itertor, idx, newoper, rg) == -1)
                            {
                                i++;
                            }
                            
                        }
                        catch (RangeMismatch)
                        {
                            // A range mismatch discards this operator and retries the same step
                            // with a fresh draw.
                            continue;
                        }
                    }
                    // The assembled tree may still fail its constraints and return null, in which
                    // case Generate redraws.
                    return itertor.GetResult(token);
                }
                catch(TableFlipException)
                {
                    // Running out of single-use operators restarts with a new operator count and a
                    // fresh copy of the pool.
                    if (token.IsCancellationRequested)
                    {
                        throw new OperationCanceledException();
                    }
                    continue;
                }
            }
        }
    }
}
