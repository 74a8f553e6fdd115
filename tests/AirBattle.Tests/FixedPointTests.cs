/*
 * Tests dfloat fixed-point arithmetic, which keeps four decimals in an integer raw value, along
 * with vectors built on it, square roots of large values, and trigonometry with yaw and angle
 * conversions.
 */
using IntMath;
using Xunit;

namespace AirBattle.Tests
{
    public class FixedPointTests
    {
        [Fact]
        public void ArithmeticKeepsFourDecimalsAndTruncates()
        {
            // Raw values are scaled by 10000: 1.5 is 15000, so the product 3 is 30000.
            Assert.Equal(30000, ((dfloat)"1.5" * (dfloat)2).RawValue);
            Assert.Equal(15000, ((dfloat)3 / (dfloat)2).RawValue);
            // 1 / 3 = 0.33333… truncates to 3333 rather than rounding.
            Assert.Equal(3333, (dfloat.one / (dfloat)3).RawValue);
            Assert.Equal(-15000, dfloat.Parse("-1.5f").RawValue);
            // The fifth decimal is dropped, giving 9999 instead of rounding up to 1.
            Assert.Equal(9999, dfloat.Parse("0.99999").RawValue);
            Assert.Equal("-0.5", new dfloat(-5000, false).ToString());
            // ToInt cuts toward zero: -1.5 gives -1.
            Assert.Equal(-1, dfloat.Parse("-1.5").ToInt());
            Assert.True(dfloat.f0_5 < dfloat.one && dfloat.one >= dfloat.f1 && dfloat.f0 == dfloat.zero);
        }

        [Fact]
        public void VectorsAddScaleAndMeasure()
        {
            var a = new DVector3(dfloat.one, (dfloat)2, (dfloat)3);
            var b = new DVector3((dfloat)3, (dfloat)2, dfloat.one);
            Assert.Equal(new DVector3((dfloat)4, (dfloat)4, (dfloat)4), a + b);
            Assert.Equal((dfloat)10, DVector3.Dot(a, b));
            Assert.Equal(DVector3.forward, DVector3.Cross(DVector3.right, DVector3.up));
            Assert.Equal((dfloat)5, DVector3.Distance(DVector3.zero, new DVector3((dfloat)3, (dfloat)4, dfloat.zero)));
            Assert.Equal((dfloat)5, DVector2.Distance(DVector2.zero, new DVector2((dfloat)3, (dfloat)4)));
            // A string with only two components yields the zero vector.
            Assert.Equal(DVector3.zero, DVector3.Parse("1,2"));
            Assert.Equal(new DVector2((dfloat)"0.6", (dfloat)"0.8"), ElnoNia.BlockMathUtil.NormalizeDVector2(new DVector2((dfloat)3, (dfloat)4)));
        }

        [Fact]
        public void SquareRootsOfLargeValuesAreExact()
        {
            // past about 120 the root's bisection squared its guess past the long range
            Assert.Equal((dfloat)100, DMath.Sqrt((dfloat)10000));
            Assert.Equal((dfloat)100, DVector3.Distance(DVector3.zero, new DVector3((dfloat)60, (dfloat)80, dfloat.zero)));
            Assert.Equal(1000000L, dfloat.SqrtLong(1000000000000L));
        }

        [Fact]
        public void TrigonometryAndAngles()
        {
            Assert.InRange(DMath.Sin(DMath.pi_half).RawValue, 9999, 10000);
            Assert.InRange(DMath.Cos(DMath.pi).RawValue, -10000, -9999);
            Assert.InRange(DMath.Sqrt((dfloat)2).RawValue, 14141, 14142);
            // Angle reports degrees, so 90 is about 900000 raw.
            Assert.InRange(DVector3.Angle(DVector3.right, DVector3.up).RawValue, 899990, 900010);
            Assert.InRange(DVector3.Angle(DVector3.right, DVector3.left).RawValue, 1799990, 1800010);

            // yaw 0 faces +y; a positive yaw turns counterclockwise
            Assert.Equal(dfloat.zero, DMath.DirToYawLeftHand(dfloat.zero, dfloat.one, dfloat.zero));
            var left = DMath.YawToDirLeftHandV3(DMath.pi_half, dfloat.zero);
            Assert.InRange(left.x.RawValue, -10000, -9999);
            Assert.InRange(left.y.RawValue, -1, 1);
            // +x is three quarters of a counterclockwise turn from +y, so its yaw is about 3π/2 ≈
            // 4.7124.
            Assert.InRange(DMath.DirToYawLeftHand(dfloat.one, dfloat.zero, dfloat.zero).RawValue, 47123, 47125);
            Assert.InRange(DMath.DirToAngleLeftHand(dfloat.negativeOne, dfloat.zero, dfloat.zero).RawValue, 899990, 900010);
            // -π/2 wraps by 2π to the same 3π/2.
            Assert.InRange(DMath.NormalizeYaw(-DMath.pi_half).RawValue, 47123, 47125);
            var down = DMath.AngleToDirLeftHandV3((dfloat)180, dfloat.zero);
            Assert.InRange(down.y.RawValue, -10000, -9999);
        }
    }
}
