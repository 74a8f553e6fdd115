using IntMath;

namespace ElnoNia
{
    public static class UtilCollision
    {
        /// <summary>
        /// Degrees-to-radians factor as a fixed-point constant.
        /// </summary>
        static readonly dfloat Deg2Rad = (dfloat)"0.0174f";

        /// <summary>
        /// Rotates in the XY plane by the negated angle, so a positive angle turns clockwise; z is
        /// always dropped to 0.
        /// </summary>
        public static DVector3 Rotate(DVector3 v, dfloat angle)
        {
            angle = -angle;
            var cos = DMath.Cos(angle * Deg2Rad);
            var sin = DMath.Sin(angle * Deg2Rad);
            var x = v.x * cos - v.y * sin;
            var y = v.x * sin + v.y * cos;
            return new DVector3(x, y, 0);
        }

        /// <summary>
        /// 线段相交
        /// </summary>
        /// <param name="p1"></param>
        /// <param name="p1_end"></param>
        /// <param name="p2"></param>
        /// <param name="p2_end"></param>
        /// <returns></returns>
        public static bool SegmentIntersection2(DVector3 p1, DVector3 p1_end, DVector3 p2, DVector3 p2_end)
        {
            // Cross products of the 3D direction vectors; a zero cross means parallel or
            // degenerate segments, reported as no hit, even when collinear and overlapping.
            DVector3 p = p1_end - p1;
            DVector3 q = p2_end - p2;
            DVector3 pq = Cross(p, q);

            if (pq == DVector3.zero)
            {
                return false;
            }

            DVector3 pp = p2 - p1;
            dfloat inv = pq.sqrMagnitude;
            
            // t and u are the fractions along each segment at the closest approach; both must lie
            // in [0, 1].
            dfloat t = DVector3.Dot(Cross(pp, q), pq) / inv;

            if (t < dfloat.zero || t > dfloat.f1)
            {
                return false;
            }

            dfloat u = DVector3.Dot(Cross(pp, p), pq) / inv;

            if (u < dfloat.zero || u > dfloat.f1)
            {
                return false;
            }

            DVector3 inter_p1 = p1 + p * t;
            DVector3 inter_p2 = p2 + q * u;

            // Skew 3D segments can pass both range tests, so the two closest points must also
            // coincide, within the fixed-point rounding of t and u.
            return (inter_p2 - inter_p1).magnitude < dfloat.f0_1;
        }

        /// <summary>
        /// 矢量叉乘
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <returns></returns>
        private static DVector3 Cross(DVector3 a, DVector3 b)
        {
            return new DVector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
        }
    }
}
