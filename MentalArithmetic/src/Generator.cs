/*
 * Runs each ArithItem's Get in parallel, with at most opt.ConCurrentTask items at once, and merges
 * all the problem strings into one list.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MentalArithmetic
{
    public static class Generator
    {
        //这个方法会生成题目
        public static List<string> Generate(List<ArithItem> items, GlobalOptions opt)
        {
            List<string> res = new List<string>();
            // ParallelOptions accepts only a positive degree, or -1 for no limit. Each item's
            // strings are added under a single lock, so they stay together. The order of those
            // blocks follows thread completion.
            Parallel.ForEach(items, new ParallelOptions() { MaxDegreeOfParallelism = opt.ConCurrentTask } , (x) =>
            {
                // Only these four subclasses are dispatched; any other ArithItem adds nothing to
                // the result.
                AddArithItem ad = x as AddArithItem;
                if (ad != null)
                {
                    var tmp = ad.Get();
                    lock (res)
                    {
                        res.AddRange(tmp);
                    }
                }
                SubArithItem sub = x as SubArithItem;
                if (sub != null)
                {
                    var tmp = sub.Get();
                    lock (res)
                    {
                        res.AddRange(tmp);
                    }
                }
                MultipleArithItem mul = x as MultipleArithItem;
                if (mul != null)
                {
                    var tmp = mul.Get();
                    lock (res)
                    {
                        res.AddRange(tmp);
                    }
                }
                DivideArithItem div = x as DivideArithItem;
                if (div != null)
                {
                    var tmp = div.Get();
                    lock (res)
                    {
                        res.AddRange(tmp);
                    }
                }
            });
            return res;
        }
    }
}
