/*
 * Runs every configured item's Generate in parallel, up to ConCurrentTask at once, all appending
 * into one shared result list. Progress is reported as the number of strings collected so far
 * against the sum of every item's ReqNumber. Strings from different items end up interleaved in
 * the order they are accepted.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Bellanex.MentalArithmetic
{
    public class GlobalOptions
    {
        /// <summary>
        /// Used as MaxDegreeOfParallelism, where -1 means no limit and 0 is rejected by
        /// ParallelOptions.
        /// </summary>
        public int ConCurrentTask;
    }

    public static class Generator
    {
        public static List<string> Generate(List<ArithItem> items, GlobalOptions opt, Action<int, int> prog, CancellationToken token)
        {
            int total = 0;
            foreach (var k in items)
            {
                total += k.ReqNumber;
            }
            var res = new List<string>();
            Parallel.ForEach(items, new ParallelOptions 
            { 
                MaxDegreeOfParallelism = opt.ConCurrentTask,
                CancellationToken = token
            }, (lstitem) =>
            {
                // Each item's own counts are ignored; the combined count is read under the same
                // lock that Generate uses when adding.
                lstitem.Generate(res, token, (cur, itemtotal) =>
                {
                    try
                    {
                        int cnt = 0;
                        lock (res)
                        {
                            cnt = res.Count;
                        }
                        prog?.Invoke(cnt, total);
                    }
                    catch
                    {

                    }
                });
            });
            return res;
        }
    }
}
