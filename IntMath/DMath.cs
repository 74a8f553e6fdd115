/*
 * Integer-only trig for dfloat values. Inputs are carried from dfloat's raw units up to the finer
 * scale S, worked with series in long arithmetic, and rounded back by ToRaw. Sin and Cos share one
 * Taylor series. Acos and the yaw conversions go through AtanS, an atan2 built on half-angle steps
 * plus a series.
 */
using System;

namespace IntMath
{
    // 定点数学函数：只用整数运算，保证各平台结果一致
    // Yaw is in radians, normalized to [0, 2π); Angle is the same heading in degrees, [0, 360).
    // Left hand: yaw 0 faces +y, and a positive yaw turns counterclockwise, dir = (-sin, cos).
    public static class DMath
    {
        // internal scale for the series: 1e8
        const long S = 100000000;
        /// <summary>
        /// π at scale S. It is more precise than the raw pi field and is used by every series.
        /// </summary>
        const long PI_S = 314159265;
        /// <summary>
        /// Multiplying a raw dfloat value by this reaches scale S, and ToRaw divides by it to go
        /// back. The round trip is exact only if tail_bucket divides S.
        /// </summary>
        const long TO_RAW = S / dfloat.tail_bucket;

        /// <summary>
        /// π, π/2, 2π and degrees per radian in dfloat raw form, rounded at dfloat's own precision.
        /// </summary>
        public static readonly dfloat pi = new dfloat(31416, false);
        public static readonly dfloat pi_half = new dfloat(15708, false);
        public static readonly dfloat pi_two = new dfloat(62832, false);
        public static readonly dfloat DEGREE_PER_RADIAN = new dfloat(572958, false);

        public static dfloat Abs(dfloat v)
        {
            return v < dfloat.zero ? -v : v;
        }

        public static dfloat Min(dfloat a, dfloat b)
        {
            return a < b ? a : b;
        }

        // a negative input gives zero
        public static dfloat Sqrt(dfloat v)
        {
            if (v <= dfloat.zero)
                return dfloat.zero;
            // Taking the integer square root of raw*tail_bucket gives the raw value of the root,
            // because sqrt(raw/B)*B = sqrt(raw*B) when B is tail_bucket.
            return new dfloat(dfloat.SqrtLong(v.RawValue * dfloat.tail_bucket), false);
        }

        public static dfloat Sin(dfloat radian)
        {
            return ToRaw(SinS(radian.RawValue * TO_RAW));
        }

        public static dfloat Cos(dfloat radian)
        {
            // Uses cos(x) = sin(x + π/2) on the same series.
            return ToRaw(SinS(radian.RawValue * TO_RAW + PI_S / 2));
        }

        // in radians, [0, π]; the input is clamped to [-1, 1]
        public static dfloat Acos(dfloat v)
        {
            // x is the input at scale S. Acos is computed as π/2 - atan2(x, sqrt(1 - x²)). For
            // example, v = 0 gives AtanS(0, S) = 0 and so π/2.
            long x = Math.Max(-S, Math.Min(S, v.RawValue * TO_RAW));
            return ToRaw(PI_S / 2 - AtanS(x, SqrtS(S * S - x * x)));
        }

        public static dfloat NormalizeYaw(dfloat yaw)
        {
            long two_pi = pi_two.RawValue;
            // C# % keeps the sign of the dividend, so a negative remainder is lifted by 2π. For
            // example, -π/2 becomes about 3π/2.
            long r = yaw.RawValue % two_pi;
            if (r < 0) r += two_pi;
            return new dfloat(r, false);
        }

        public static dfloat DirToYawLeftHand(dfloat x, dfloat y, dfloat z)
        {
            // Yaw is atan2(-x, y). Direction (0, 1) gives 0, and (-1, 0) gives atan2(1, 0) = π/2,
            // a counterclockwise quarter turn. z is not read.
            return NormalizeYaw(ToRaw(AtanS(-x.RawValue * TO_RAW, y.RawValue * TO_RAW)));
        }

        public static dfloat DirToAngleLeftHand(dfloat x, dfloat y, dfloat z)
        {
            dfloat angle = DirToYawLeftHand(x, y, z) * DEGREE_PER_RADIAN;
            // After rounding, 2π times DEGREE_PER_RADIAN can reach 360, which is mapped to 0 to
            // keep the result in [0, 360).
            return angle.RawValue >= 360 * dfloat.tail_bucket ? dfloat.zero : angle;
        }

        public static DVector3 YawToDirLeftHandV3(dfloat yaw, dfloat z)
        {
            return new DVector3(-Sin(yaw), Cos(yaw), z);
        }

        public static DVector3 AngleToDirLeftHandV3(dfloat angle, dfloat z)
        {
            // Reduces the degrees modulo 360, then converts them to radians at scale S.
            // Multiplying before dividing keeps precision. For example, 90° gives 90*1745329 =
            // 157079610, close to PI_S/2.
            long rad = angle.RawValue % (360 * dfloat.tail_bucket) * (PI_S / 180) / dfloat.tail_bucket;
            return new DVector3(-ToRaw(SinS(rad)), ToRaw(SinS(rad + PI_S / 2)), z);
        }

        public static dfloat GetVerticalDistance(dfloat x1, dfloat y1, dfloat x2, dfloat y2)
        {
            dfloat dx = x2 - x1;
            dfloat dy = y2 - y1;
            return Sqrt(dx * dx + dy * dy);
        }

        public static dfloat GetVerticalDistanceV3(DVector3 a, DVector3 b)
        {
            return DVector3.Distance(a, b);
        }

        // from scale S to a dfloat, rounded to the nearest raw step
        static dfloat ToRaw(long v)
        {
            // Integer division truncates toward zero. Adding ±TO_RAW/2 first rounds halves away
            // from zero.
            return new dfloat((v + (v < 0 ? -TO_RAW / 2 : TO_RAW / 2)) / TO_RAW, false);
        }

        // sin of x at scale S
        static long SinS(long x)
        {
            // Reduces x into (-π, π]. The two folds below use sin(π - x) = sin(x), so the series
            // only ever sees |x| ≤ π/2, where it converges quickly.
            x %= 2 * PI_S;
            if (x > PI_S) x -= 2 * PI_S;
            if (x < -PI_S) x += 2 * PI_S;
            // fold into [-π/2, π/2]
            if (x > PI_S / 2) x = PI_S - x;
            if (x < -PI_S / 2) x = -PI_S - x;
            long x2 = x * x / S;
            long term = x;
            long sum = x;
            for (long n = 1; n <= 7; n++)
            {
                // Each step multiplies by -x²/((2n)(2n+1)), which adds terms up to x^15/15!. With
                // |x| ≤ π/2 at scale S, term*x2 stays near 4e16, inside long.
                term = -term * x2 / S / ((2 * n) * (2 * n + 1));
                sum += term;
            }
            return sum;
        }

        static long SqrtS(long v)
        {
            return v <= 0 ? 0 : dfloat.SqrtLong(v);
        }

        // atan2(y, x) at scale S, in (-π, π]
        static long AtanS(long y, long x)
        {
            // atan2(0, 0) is defined here as 0.
            if (x == 0 && y == 0) return 0;
            if (x == 0) return y > 0 ? PI_S / 2 : -PI_S / 2;
            long ax = Math.Abs(x), ay = Math.Abs(y);
            // Halving both values keeps their ratio while keeping ay*S and ax*S inside long.
            while (ax > S * 100 || ay > S * 100) { ax >>= 1; ay >>= 1; }
            long a;
            // The argument of AtanUnit stays in [0, 1]. When |y| > |x|, the result is π/2 -
            // atan(x/y).
            if (ay <= ax)
                a = AtanUnit(ay * S / ax);
            else
                a = PI_S / 2 - AtanUnit(ax * S / ay);
            // The quadrant is fixed last. For y = 0 and x < 0, a becomes π and not -π, which keeps
            // the result in (-π, π].
            if (x < 0) a = PI_S - a;
            return y < 0 ? -a : a;
        }

        // atan of z in [0, 1] at scale S: two half-angle steps, then the series
        static long AtanUnit(long z)
        {
            for (int i = 0; i < 2; i++)
                z = z * S / (S + SqrtS(S * S + z * z));
            long z2 = z * z / S;
            long term = z;
            long sum = z;
            for (long n = 1; n <= 8; n++)
            {
                // term runs through (-1)^n z^(2n+1). Dividing it by 2n+1 gives the next term of
                // the atan series.
                term = -term * z2 / S;
                sum += term / (2 * n + 1);
            }
            return sum * 4;
        }
    }
}
