/*
 * Builds one multiplication problem from two operand items. The pair is kept only if the product
 * lies in [ProductMinNum, ProductMaxNum). When CarryNum is set, the carries counted by
 * CarryNumForMultiple must also match it. Rejected pairs yield null and are redrawn by the caller.
 */
using System;
using System.Linq;
using System.Threading;

namespace Bellanex.MentalArithmetic
{
    public class MultipleArithItem : ArithItem
    {
        public ArithItem Multiplicand;
        public ArithItem Multiplier;
        public int ProductMinNum;
        public int ProductMaxNum;
        public int CarryNum;

        public MultipleArithItem()
        {
            // -1 disables the carry check; the description then reports carries as unrestricted.
            CarryNum = -1;
        }

        public override string Text
        {
            get
            {
                return string.Format("乘法({0}道题)", ReqNumber);
            }
        }

        public override string Description
        {
            get
            {
                var numadd = Multiplicand as NumberArithItem;
                if (numadd != null)
                {
                    var nadd = Multiplier as NumberArithItem;
                    if (nadd != null)
                    {
                        return string.Format("被乘数：{0}~{1}，乘数：{2}~{3}，积：{4}~{5}，",
                            numadd.Min, numadd.Max - 1,
                            nadd.Min, nadd.Max - 1,
                            ProductMinNum, ProductMaxNum-1) + (CarryNum == -1 ? "不限制进位" : string.Format("{0}次进位", CarryNum));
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
            var opadd = Multiplicand.GetResult(token);
            var opor = Multiplier.GetResult(token);
            if (opadd == null || opor == null)
            {
                return null;
            }
            // e.g. 47 × 3 = 141 is kept only if 141 lies in the product range and, when CarryNum ≥
            // 0, CarryNum equals the 2 carries counted for it.
            int r = opadd.Result * opor.Result;
            // The product bounds have no constructor defaults, so both must be set; with
            // ProductMaxNum left at 0, no non-negative product passes.
            if (r < ProductMinNum || r >= ProductMaxNum)
            {
                return null;
            }
            if (CarryNum >= 0)
            {
                int crynum = CarryNumForMultiple(opadd.Result, opor.Result);
                if (CarryNum != crynum)
                {
                    return null;
                }
            }
            return new ArithItemResult { ArithOperater = "*", First = opadd, Second = opor, Result = r };
        }
    }
}
