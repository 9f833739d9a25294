/*
 * Holds one node of a generated expression tree. A leaf carries only Result, while an operator
 * node links its two operand nodes to the value they produce. GetString walks the tree
 * recursively, printing × and ÷, and chooses brackets from each operator's precedence Level.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading;

namespace Bellanex.MentalArithmetic
{
    /// <summary>
    /// 描述一个初等算术运算，比如 (3+2) * (3*5)
    /// </summary>
    public class ArithItemResult
    {
        /// <summary>
        /// Setting the operator also sets its precedence: 2 for * and /, and 1 for anything else,
        /// such as + and -.
        /// </summary>
        public string ArithOperater
        {
            get
            {
                return _ArithOperater;
            }
            set
            {
                _ArithOperater = value;
                Level = 1;
                if (value == "*" )
                {
                    Level = 2;
                }

                else if (value == "/")
                {
                    Level = 2;
                }
            }
        }

        private string _ArithOperater;
        public int Result;

        /// <summary>
        /// Leaves keep this initial 2 because the setter never runs for them.
        /// </summary>
        private int Level = 2;
        public ArithItemResult First;
        public ArithItemResult Second;

        public string GetString(bool forcebracket, CancellationToken token)
        {
            if (token.IsCancellationRequested)
            {
                throw new OperationCanceledException();
            }
            // No operator means a leaf number.
            if (ArithOperater==null)
            {
                return Result.ToString();
            }
            string op = ArithOperater;
            if(op=="*")
            {
                op = "×";
            }
            else if(op=="/")
            {
                op = "÷";
            }
            var sb = new StringBuilder();

            if(First.ArithOperater==null)
            {
                sb.Append(First.GetString(forcebracket, token) ?? "");
            }
            else if(forcebracket)
            {
                sb.Append("(" + First.GetString(forcebracket, token) + ")");
            }
            else if(Level > First.Level)
            {
                // A lower-precedence left operand needs brackets, e.g. (2 + 3) × 4; an
                // equal-precedence left side does not, since evaluation runs left to right.
                sb.Append("(" + First.GetString(forcebracket, token) + ")");
            }
            else
            {
                sb.Append(First.GetString(forcebracket,token) ?? "");
            }
            sb.Append(" " + op + " ");
            if (Second.ArithOperater == null)
            {
                sb.Append(Second.GetString(forcebracket,token) ?? "");
            }
            else if (forcebracket)
            {
                sb.Append("(" + Second.GetString(forcebracket,token) + ")");
            }
            else if (Level > Second.Level)
            {
                sb.Append("(" + Second.GetString(forcebracket, token) + ")");
            }
            else if(ArithOperater=="-" || ArithOperater=="/")
            {
                // Under - or ÷, a right operand of equal precedence must be bracketed, e.g. 9 - (4
                // - 1) differs from 9 - 4 - 1.
                sb.Append("(" + Second.GetString(forcebracket, token) + ")");
            }
            else
            {
                sb.Append(Second.GetString(forcebracket,token) ?? "");
            }

            return sb.ToString();
        }

    }
}
