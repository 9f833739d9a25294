/*
 * Supplies one operand value. Normally it is a random integer in [Min, Max), optionally rounded
 * down to a multiple of 10^TailZero. Once a compound problem has attached SubItem, it is instead
 * the result of that sub-expression, filtered by the same range and trailing-zero rules. Failed
 * draws are retried inside the loop rather than returned as null, and FailedCount tracks filter
 * failures.
 */
using System;
using System.Threading;

namespace Bellanex.MentalArithmetic
{
    /// <summary>
    /// 描述一个数字项
    /// </summary>
    public class NumberArithItem : ArithItem
    {
        public int Min;
        public int Max;
        /// <summary>
        /// 数字的结尾必须要有几个0.注意0不一定必须要有！
        /// </summary>
        public int TailZero;
        /// <summary>
        /// Set by CompoundArithItem.SetOperand to nest another operation in place of this plain
        /// number.
        /// </summary>
        public ArithItem SubItem;
        /// <summary>
        /// Rises by one for each rejected sub-result and drops by 150 on each success, floored at
        /// 0.
        /// </summary>
        public int FailedCount;

        public override ArithItemResult GetResult(CancellationToken token)
        {
            if (token.IsCancellationRequested)
            {
                throw new OperationCanceledException();
            }
            int val;
            while(true)
            {
                if(SubItem!=null)
                {
                    var result = SubItem.GetResult(token);
                    if(result==null)
                    {
                        // A null sub-result is redrawn here rather than passed up to the parent.
                        continue;
                    }

                    if (result.Result < Min || result.Result >= Max)
                    {
                        ReportFailedAgain();
                        continue;
                    }

                    // e.g. TailZero 2 gives tz 100, so a sub-result of 350 is rejected and 300 is
                    // accepted.
                    if (TailZero > 0)
                    {
                        int tz = 1;
                        for (int i = 0; i < TailZero; i++)
                        {
                            tz *= 10;
                        }
                        if (result.Result % tz > 0)
                        {
                            ReportFailedAgain();
                            continue;
                        }
                    }
                    FailedCount -= 150;
                    if(FailedCount<0)
                    {
                        FailedCount = 0;
                    }

                    return result;
                }
                else
                {
                    val = RandomGen.Next(Min, Max);
                    if (TailZero > 0)
                    {
                        int tz = 1;
                        for (int i = 0; i < TailZero; i++)
                        {
                            tz *= 10;
                        }
                        // Rounding down to a multiple of tz can fall below Min or reach 0, and
                        // both cases draw again. e.g. Min 150, Max 400, TailZero 2 turns 180 into
                        // 100, which is retried.
                        val = val / tz * tz;
                        if (val != 0 && val >= Min)
                        {
                            break;
                        }
                        if (token.IsCancellationRequested)
                        {
                            throw new OperationCanceledException();
                        }
                    }
                    else
                    {
                        break;
                    }
                }
            }
            // Leaves have no operator, so GetString prints just the number.
            return new ArithItemResult() {Result=val };
        }

        void ReportFailedAgain()
        {
            FailedCount++;
        }

        public override string Text
        {
            get
            {
                return "";
            }
        }

        public override string Description
        {
            get
            {
                return string.Format("从{0}到{1}", Min, Max - 1)  + (TailZero>0? string.Format("，后{0}位为0", TailZero) : "");
            }
        }
    }
}
