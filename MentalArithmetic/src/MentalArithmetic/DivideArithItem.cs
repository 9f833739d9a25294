/*
 * Builds one division problem from two operand items. The pair is kept only when the divisor is
 * nonzero, the division is exact if AllowRemainder is false, and the integer quotient falls in
 * [QuotientMinNum, QuotientMaxNum). Failures return null so that the caller draws again.
 */
using System;
using System.Linq;
using System.Threading;

namespace Bellanex.MentalArithmetic
{
    public class DivideArithItem : ArithItem
    {
        public ArithItem Divident;
        public ArithItem Dividor;
        public int QuotientMinNum;
        public int QuotientMaxNum;
        public bool AllowRemainder;

        public DivideArithItem()
        {
            // Defaults allow a remainder and accept nearly every quotient; only int.MaxValue
            // itself falls outside the half-open range.
            AllowRemainder = true;
            QuotientMinNum = int.MinValue;
            QuotientMaxNum = int.MaxValue;
        }

        public override string Text
        {
            get
            {
                return string.Format("除法({0}道题)", ReqNumber);
            }
        }

        public override string Description
        {
            get
            {
                var numadd = Divident as NumberArithItem;
                if (numadd != null)
                {
                    var nadd = Dividor as NumberArithItem;
                    if (nadd != null)
                    {
                        return string.Format("被除数：{0}~{1}，除数：{2}~{3}，商：{4}~{5}，",
                            numadd.Min, numadd.Max - 1,
                            nadd.Min, nadd.Max - 1,
                            QuotientMinNum, QuotientMaxNum - 1) + (AllowRemainder == true ? "允许余数" : "不允许余数");
                    }
                }
                return "";
            }
        }

        public override ArithItemResult GetResult(CancellationToken token)
        {
            if (token.IsCancellationRequested)
            {
                throw new OperationCanceledException();
            }
            var opadd = Divident.GetResult(token);
            var opor = Dividor.GetResult(token);
            if (opadd == null || opor == null)
            {
                return null;
            }
            // A zero divisor is rejected before dividing, so no DivideByZeroException can occur.
            if (opor.Result == 0)
            {
                return null;
            }
            if (!AllowRemainder)
            {
                // e.g. 18 % 4 is 2, so 18 ÷ 4 is dropped when remainders are not allowed.
                if (opadd.Result % opor.Result != 0)
                {
                    return null;
                }
            }
            // Integer division truncates toward zero, e.g. 17 / 5 gives 3 when remainders are
            // allowed; the remainder is not stored.
            int r = opadd.Result / opor.Result;
            if (r < QuotientMinNum || r >= QuotientMaxNum)
            {
                return null;
            }
            return new ArithItemResult { ArithOperater = "/", First = opadd, Second = opor, Result = r };
        }
    }
}
