/*
 * Builds one addition problem by asking its two operand items for values. The pair is kept only if
 * the sum lies in the half-open range [SumMin, SumMax). When CarryNum is set, the number of column
 * carries must also match it exactly. A rejected pair yields null, and the caller draws again.
 */
using System;
using System.Linq;
using System.Threading;

namespace Bellanex.MentalArithmetic
{
    public class AddArithItem : ArithItem
    {
        public ArithItem Addend;
        public ArithItem Addor;
        public int SumMin;
        public int SumMax;
        public int CarryNum;

        public AddArithItem()
        {
            // -1 turns the carry check off; any value of 0 or more demands exactly that many
            // carries.
            CarryNum = -1;
        }

        public override string Text 
        {
            get
            {
                return string.Format("加法({0}道题)", ReqNumber);
            }
        }

        public override string Description
        {
            get
            {
                // Text is produced only when both operands are plain number items. Upper bounds
                // are exclusive, so one is subtracted for display, e.g. Min 10, Max 100 shows as
                // 10~99.
                var numadd = Addend as NumberArithItem;
                if (numadd!=null)
                {
                    var nadd = Addor as NumberArithItem;
                    if (nadd!=null)
                    {
                        return string.Format("被加数：{0}~{1}，加数：{2}~{3}，和：{4}~{5}",
                            numadd.Min, numadd.Max-1,
                            nadd.Min, nadd.Max-1,
                            SumMin,SumMax-1) + (CarryNum == -1 ? "" : string.Format("，{0}次进位", CarryNum));
                    }
                }
                return  "";
            }
        }

        public override ArithItemResult GetResult(CancellationToken token)
        {
            if(token.IsCancellationRequested)
            {
                throw new OperationCanceledException();
            }
            var opadd = Addend.GetResult(token);
            var opor = Addor.GetResult(token);
            // Null from either operand means that branch failed its own constraints, so the whole
            // attempt is abandoned and redrawn.
            if (opadd == null || opor == null)
            {
                return null;
            }
            int r = opadd.Result + opor.Result;
            // SumMax has no constructor default, so it must be set; left at 0 it rejects every
            // non-negative sum.
            if (r < SumMin || r >= SumMax)
            {
                return null;
            }
            if (CarryNum >= 0)
            {
                // e.g. 58 + 67: 8+7=15 carries, then 5+6+1=12 carries, so crynum is 2.
                int crynum = CarryNumForAdd(opadd.Result, opor.Result);
                if (CarryNum != crynum)
                {
                    return null;
                }
            }
            return new ArithItemResult { ArithOperater="+", First=opadd,Second=opor, Result = r };
        }
    }
}
