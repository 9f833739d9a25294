/*
 * Generates subtraction problems from operands in [MinNum, MaxNum). It can filter pairs by an
 * exact borrow count, and it then multiplies both operands by 10^TailZero.
 */
using System;

namespace MentalArithmetic
{
    public class SubArithItem : ArithItem
    {
        public int TailZero; //多少个零结尾
        public int MinNum;
        public int MaxNum;
        public int BorrowingNum;
        public bool AllowNegative;

        public SubArithItem()
        {
            BorrowingNum = -1;
        }
        public override string Text => $"减法({ReqNumber}道题)";
        public override string Description => $"从{MinNum}到{MaxNum - 1}，{(AllowNegative ? "" : "不")}允许差为负数" +
            (BorrowingNum == -1 ? "，不限制借位":$",限制{BorrowingNum}次借位");

        public override string GenerateOne()
        {
            int a = _Random.Next(MinNum, MaxNum);
            int b = 0;
            if (AllowNegative)
            {
                b = _Random.Next(MinNum, MaxNum);
            }
            else
            {
                // The upper bound a + 1 is exclusive, so b lies in [MinNum, a] and the difference
                // is never negative. For example, a = 42 allows b up to 42.
                b = _Random.Next(MinNum, a + 1);
            }

            int zeroNum = (int)Math.Pow(10, TailZero);
            //决定是否限制借位
            if (BorrowingNum >= 0)
            {
                int realnum = BorrowNumForSub(a, b);
                if (BorrowingNum != realnum)
                    return null;
            }
            return $"{a * zeroNum} - {b * zeroNum} =      ";
        }
    }
}
