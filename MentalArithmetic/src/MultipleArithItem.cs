/*
 * Generates multiplication problems from two operands in [MinNum, MaxNum). It can keep only pairs
 * whose carry count matches CarryNum, and it then multiplies both operands by 10^TailZero.
 */
using System;

namespace MentalArithmetic
{
    public class MultipleArithItem : ArithItem
    {
        public int TailZero; //多少个零结尾
        public int MinNum;
        public int MaxNum;
        public int CarryNum;
        public MultipleArithItem()
        {
            CarryNum = -1;
        }

        public override string Text => $"乘法({ReqNumber}道题)";
        public override string Description => $"从{MinNum}到{MaxNum - 1}，" + (CarryNum == -1 ? "不限制进位" :  $"{CarryNum}次进位") +
            ( TailZero != 0 ? $"，{TailZero}个0结尾" : "");
        public override string GenerateOne()
        {
            int a = _Random.Next(MinNum, MaxNum);
            int b = _Random.Next(MinNum, MaxNum);
            int zeroNum = (int)Math.Pow(10, TailZero);
            //决定是否限制进位
            if (CarryNum >= 0)
            {
                int realnum = CarryNumForMultiple(a, b);
                if (CarryNum != realnum)
                    return null;
            }
            return $"{a * zeroNum} × {b * zeroNum} =      ";
        }
    }
}
