using IntMath;

namespace ElnoNia
{
    /// <summary>
    /// Cubic Bezier curve in fixed point, given by four control points; t runs from 0 (first
    /// point) to 1 (last point).
    /// </summary>
    public class BezierDF
    {
        DVector3 mP0, mP1, mP2, mP3;

        public BezierDF(DVector3 p0, DVector3 p1, DVector3 p2, DVector3 p3)
        {
            mP0 = p0; mP1 = p1; mP2 = p2; mP3 = p3;
        }

        public DVector3 GetPointAtTime(dfloat t)
        {
            dfloat u = dfloat.one - t;
            return mP0 * (u * u * u) + mP1 * (3 * u * u * t) + mP2 * (3 * u * t * t) + mP3 * (t * t * t);
        }
    }
}
