/*
 * Generates division problems by drawing a dividend and a divisor from their ranges. A draw is
 * rejected if the divisor is 0, if it leaves a remainder while AllowRemainder is off, or if the
 * truncated quotient falls outside [QuotientMinNum, QuotientMaxNum). Accepted operands are
 * multiplied by 10^TailZero.
 */
using System;

namespace MentalArithmetic
{
    public class DivideArithItem : ArithItem
    {
        public int TailZero; //多少个零结尾
        public int DividentMinNum;
        public int DividentMaxNum;
        public int DividorMinNum;
        public int DividorMaxNum;
        public int QuotientMinNum;
        public int QuotientMaxNum;
        public bool AllowRemainder;
        /// <summary>
        /// Every range defaults to the full int span, so a bound left unset does not constrain that
        /// value. Random.Next requires each minimum to be no greater than its maximum.
        /// </summary>
        public DivideArithItem()
        {
            AllowRemainder = true;
            DividentMinNum = int.MinValue;
            DividentMaxNum = int.MaxValue;
            DividorMinNum = int.MinValue;
            DividorMaxNum = int.MaxValue;
            QuotientMinNum = int.MinValue;
            QuotientMaxNum = int.MaxValue;
        }
        public override string Text => $"除法({ReqNumber}道题)";
        public override string Description => $"被除数{DividentMinNum}-{DividentMaxNum - 1}，除数{DividorMinNum}-{DividorMaxNum - 1}，" +
            $"商{QuotientMinNum}-{QuotientMaxNum - 1}，" + (AllowRemainder ? "允许余数" : "不允许余数") + 
            ( TailZero != 0 ? $"，{TailZero}个0结尾" : "");
        public override string GenerateOne()
        {
            int divident = _Random.Next(DividentMinNum, DividentMaxNum);
            int divisor = _Random.Next(DividorMinNum, DividorMaxNum);
            int zeroNum = (int)Math.Pow(10, TailZero);
            if (divisor == 0)
                return null;
            //决定是否允许余数
            if (!AllowRemainder && divident % divisor != 0)
                return null;

            int qout = divident / divisor;
            if (qout < QuotientMinNum || qout >= QuotientMaxNum)
                return null;

            // Scaling both operands by the same power of ten keeps the quotient unchanged. For
            // example, 84 and 7 with TailZero 1 become 840 ÷ 70, which is still 12.
            return $"{divident * zeroNum} ÷ {divisor * zeroNum} =      ";
        }
    }
}
