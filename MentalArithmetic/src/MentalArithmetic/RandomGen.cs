/*
 * Gives each thread its own Random, seeded once from the cryptographic generator, so the parallel
 * generators never share a single Random instance.
 */
using System;
using System.Text;
using System.Security.Cryptography;

namespace Bellanex.MentalArithmetic
{
    public static class RandomGen
    {
        /// <summary>
        /// ThreadStatic makes this null on every new thread until Next seeds it there.
        /// </summary>
        [ThreadStatic]
        private static Random _local;
        private static RNGCryptoServiceProvider _global = new RNGCryptoServiceProvider();

        public static int Next(int x,int y)
        {
            var inst = _local;
            if (inst == null)
            {
                byte[] buffer = new byte[4];
                _global.GetBytes(buffer);
                // Four random bytes become the int seed.
                _local = inst = new Random(BitConverter.ToInt32(buffer, 0));
            }
            // The upper bound y is exclusive, matching the half-open ranges used throughout.
            return inst.Next(x, y);
        }
    }
}
