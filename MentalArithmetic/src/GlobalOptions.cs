/*
 * Holds the generation settings that Generator reads.
 */
namespace MentalArithmetic
{
    public class GlobalOptions
    {
        //同时允许程序生成试题的并发任务数。
        public int ConCurrentTask;
    }
}
