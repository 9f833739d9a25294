/*
 * Builds one subtraction problem from two operand items. The pair is kept only if the difference
 * lies in [DifferenceMinNum, DifferenceMaxNum). When BorrowingNum is set, the column borrow count
 * must also equal it. Rejected pairs yield null and are redrawn.
 */
using System;
using System.Linq;
using System.Threading;

namespace Bellanex.MentalArithmetic
{
    public class SubArithItem : ArithItem
    {
        public ArithItem Minuend;
        public ArithItem Subtrahend;
        public int DifferenceMinNum;
        public int DifferenceMaxNum;
        public int BorrowingNum;

        public SubArithItem()
        {
            // -1 disables the borrow check.
            BorrowingNum = -1;
        }

        public override string Text
        {
            get
            {
                return string.Format("减法({0}道题)", ReqNumber);
            }
        }

        public override string Description
        {
            get
            {
                var numadd = Minuend as NumberArithItem;
                if (numadd != null)
                {
                    var nadd = Subtrahend as NumberArithItem;
                    if (nadd != null)
                    {
                        return string.Format("被减数：{0}~{1}，减数：{2}~{3}，差：{4}~{5}",
                            numadd.Min, numadd.Max-1,
                            nadd.Min, nadd.Max-1,
                            DifferenceMinNum,DifferenceMaxNum-1) + (BorrowingNum == -1 ? "" : string.Format("，{0}次借位", BorrowingNum));
                    }
                }
                return  "";
            }
        }

        public override ArithItemResult GetResult(CancellationToken token)
        {
            if (token.IsCancellationRequested)
            {
                throw new OperationCanceledException();
            }
            var opadd = Minuend.GetResult(token);
            var opor = Subtrahend.GetResult(token);
            if (opadd == null || opor == null)
            {
                return null;
            }
            int r = opadd.Result - opor.Result;
            // The difference may be negative unless DifferenceMinNum excludes it, e.g.
            // DifferenceMinNum 0 keeps only results ≥ 0.
            if (DifferenceMinNum > r || DifferenceMaxNum <= r)
            {
                return null;
            }
            if (BorrowingNum >= 0)
            {
                // e.g. 403 - 158: 3 < 8 borrows, 0 < 5+1 borrows, 4 < 1+1 does not, so 2 borrows.
                int brwnum = BorrowNumForSub(opadd.Result, opor.Result);
                if (BorrowingNum != brwnum)
                {
                    return null;
                }
            }
            return new ArithItemResult { ArithOperater = "-", First = opadd, Second = opor, Result = r };
        }
    }
}
