/*
 * Thrown when CompoundArithItem's single-use operator pool is empty, restarting the current
 * attempt.
 */
using System;

namespace Bellanex.MentalArithmetic
{
    public class TableFlipException : Exception
    {
        public TableFlipException()
        {
        }
    }
}
