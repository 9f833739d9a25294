/*
 * Generates addition problems from two random operands in [MinNum, MaxNum). It can keep only pairs
 * with exactly CarryNum carries, and it then multiplies both operands by 10^TailZero.
 */
using System;

namespace MentalArithmetic
{
    public class AddArithItem : ArithItem
    {
        public int TailZero; //多少个零结尾
        public int MinNum;
        public int MaxNum;
        public int CarryNum; //为了速算显示加法公式，还可以指定进位次数
        public AddArithItem() {
            CarryNum = -1;
        }

        public override string Text => $"加法({ReqNumber}道题)";
        public override string Description => $"从{MinNum}到{MaxNum - 1}" + (CarryNum == -1 ? "" : $"，{CarryNum}次进位") + 
            (TailZero > 0 ? $"，{TailZero}个0结尾" : "");
        public override string GenerateOne()
        {
            int a = _Random.Next(MinNum, MaxNum);
            int b = _Random.Next(MinNum, MaxNum);
            int zeroNum = (int)Math.Pow(10, TailZero);

            // CarryNum -1 turns this filter off. Carries are counted on the unscaled operands, so
            // 58 + 67 gives 2. A mismatch returns null, and Get then draws again.
            if (CarryNum >= 0)
            {
                int realnum = CarryNumForAdd(a, b);
                if (CarryNum != realnum)
                    return null;
            }
            return $"{a * zeroNum} + {b * zeroNum} =      ";
        }
    }
}
