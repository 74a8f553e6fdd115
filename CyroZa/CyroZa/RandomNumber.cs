using System;
using UnityEngine;


namespace CyroZa
{
    /// <summary>
    /// 通用随机数生成器
    /// </summary>
    public class RandomNumber
    {
        const int double_bucket = 65535;
        const ulong multiplier = 1194211693;
        const ulong adder = 12345;
        const int int32_max = Int32.MaxValue;
        ulong mSeed;

        public RandomNumber(int seed)
        {
            this.mSeed = (ulong)seed;
        }

        /// <summary>
        /// 计算[0, Int32.MaxValue]的整数随机数
        /// </summary>
        /// <returns></returns>
        public int Next()
        {
            return Next(int32_max);
        }

        /// <summary>
        /// Computes [0, max]
        /// </summary>
        /// <param name="max"></param>
        /// <returns></returns>
        public int Next(int max)
        {
            // mSeed is a ulong so we only have to guard against integer overflow
            mSeed = multiplier * mSeed + adder;

            // mSeed is a 64 bit number so only the upper order bits
            // are interesting, we shift them into position then cast
            // down to int.

            // lastly we are computing a number in the range of [0, max] inclusive
            // in this way we need to calculate an 64 bit remainder and cast it down
            // to a 32 bit value.

            // ulong is unsigned 64 bit value
            return Math.Abs((int)((mSeed >> 16) % ((ulong)max + 1)));
        }

        /// <summary>
        /// Computes [min, max]
        /// </summary>
        /// <param name="min"></param>
        /// <param name="max"></param>
        /// <returns></returns>
        public int Next(int min, int max)
        {
            return (max <= min) ? min : min + Next(max - min);
        }

        /// <summary>
        /// Computes [0, max)
        /// </summary>
        /// <param name="max"></param>
        /// <returns></returns>
        public long Next(long max)
        {
            mSeed = multiplier * mSeed + adder;
            return Math.Abs((long)((mSeed >> 16) % (ulong)max));
        }

        /// <summary>
        /// Computes [min, max]
        /// </summary>
        /// <param name="min"></param>
        /// <param name="max"></param>
        /// <returns></returns>
        public long Next(long min, long max)
        {
            return (max <= min) ? min : min + Next(max - min + 1);
        }

        /// <summary>
        /// Computes [0.0, 1.0]
        /// </summary>
        /// <returns></returns>
        public double NextDouble()
        {
            return Next(double_bucket) / (double)double_bucket;
        }
    }
}
