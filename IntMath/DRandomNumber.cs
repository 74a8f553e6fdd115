/*
 * Produces a repeatable integer sequence from one 64-bit state, advanced by a linear congruential
 * step. Next(), Next(min, max) and NextDouble all go through Next(int max), so each of their calls
 * advances the state once, except the early return in Next(min, max).
 */
namespace IntMath {
    /// <summary>
    /// 确定性随机数
    /// 可序列化
    /// </summary>
    public class DRandomNumber {
        const int double_bucket = (1 << 16) - 1;
        const ulong multiplier = 1194211693UL;
        const ulong adder = 12345UL;
        const int int32_max = (int)((1U << 31) - 1);
        ulong mSeed;

        /// <summary>
        /// 用seed初始化，一般情况用tick初始化
        /// </summary>
        /// <param name="seed"></param>
        public DRandomNumber(int seed) {
            // Casting a negative seed gives a large unsigned value. The same seed always
            // reproduces the same sequence.
            mSeed = (ulong)seed;
        }

        //注：此函数由确定性定义，若误修改，会导致不同设备产生不同游戏进度
        /// <summary>
        /// [0, int32_max]
        /// </summary>
        public int Next() {
            return Next(int32_max);
        }

        /// <summary>
        /// [0, max]
        /// </summary>
        public int Next(int max)
        {
            // The multiply and add wrap modulo 2^64. Shifting right by 16 drops the low bits,
            // which repeat on short cycles, before the reduction modulo max.
            mSeed = multiplier * mSeed + adder;
            return (int)((mSeed >> 16) % (ulong)max);
        }

        /// <summary>
        /// [min, max]
        /// </summary>
        public int Next(int min, int max) {
            // Returns here without advancing mSeed, so later draws are not shifted.
            if (max <= min) return min;
            return min + Next(max-min);
        }

        /// <summary>
        /// [0, 1]
        /// </summary>
        public double NextDouble() {
            // Uses 65535 as both the bucket count and the divisor, so every result is a multiple
            // of 1/65535.
            return (double)Next(double_bucket) / (double_bucket);
        }
    }
}
