/*
 * Describes an axis-aligned rectangle on the x-y plane by its four corner points, each with z set
 * to zero, and answers point, segment and rectangle overlap queries against it. Both constructors
 * end in Set, which rebuilds every corner from a center and a size, so Min, Max, the edge values
 * and the side lengths are all read back from those corners. Colliders return it as their
 * world-space AABB and test against it through Contains and AABBIntersectsSegment.
 */
using System;
using System.Linq;
using IntMath;

namespace ElnoNia
{
    public struct Bounds2D
    {
        public DVector3 TL { get; private set; }
        public DVector3 TR { get; private set; }
        public DVector3 BR { get; private set; }
        public DVector3 BL { get; private set; }
        public DVector2 Min { get { return new DVector2(BL.x, BL.y); } }
        public DVector2 Max { get { return new DVector2(TR.x, TR.y); } }

        public dfloat Top { get { return TL.y; } }
        public dfloat Bottom { get { return BL.y; } }
        public dfloat Left { get { return TL.x; } }
        public dfloat Right { get { return TR.x; } }

        public DVector3 Center { get { return (BL + TR) / dfloat.f2; } }
        public dfloat XSideLen { get { return TR.x - TL.x; } }
        public dfloat ZSideLen { get { return TR.y - BR.y; } }

        public static FRect ToFRect(Bounds2D b)
        {
            return new FRect(b.BL.x, b.BL.y, b.TR.x, b.TR.y);
        }

        /// <summary>
        /// Corners are center plus or minus half the size on each axis: center (10, 20) with size
        /// (4, 6) gives TL (8, 23), TR (12, 23), BR (12, 17) and BL (8, 17). The z of center is
        /// dropped.
        /// </summary>
        public void Set(DVector3 center, DVector2 size)
        {
            DVector3 local_pos = center;

            dfloat width = size.x;
            dfloat length = size.y;

            dfloat half_width = width * dfloat.f0_5;
            dfloat half_length = length * dfloat.f0_5;

            TL = new DVector3(local_pos.x - half_width, local_pos.y + half_length, dfloat.zero);
            TR = new DVector3(local_pos.x + half_width, local_pos.y + half_length, dfloat.zero);
            BR = new DVector3(local_pos.x + half_width, local_pos.y - half_length, dfloat.zero);
            BL = new DVector3(local_pos.x - half_width, local_pos.y - half_length, dfloat.zero);
        }

        public Bounds2D(DVector3 center, DVector2 size)
            : this()
        {
            Set(center, size);
        }

        public Bounds2D(DVector3 bl, DVector3 tr)
            : this()
        {
            // The z of bl and tr is lost because Set writes zero. If tr lies left of or below bl,
            // the size is negative and the corners come out swapped, so Min exceeds Max and
            // Contains then matches no point.
            DVector3 center = (bl + tr) / dfloat.f2;
            DVector2 size = new DVector2(tr.x - bl.x, tr.y - bl.y);
            Set(center, size);
        }

        public override string ToString()
        {
            return string.Format("Bounds2D: X {0} ~ {1}, Y {2} ~ {3}.", Min.x, Max.x, Min.y, Max.y);
        }

        /// <summary>
        /// Edges are inclusive and z is ignored.
        /// </summary>
        internal bool Contains(dfloat point_x, dfloat point_y)
        {
            return Min.x <= point_x && Max.x >= point_x
                && Min.y <= point_y && Max.y >= point_y;
        }

        internal bool Contains(DVector3 point)
        {
            return Contains(point.x, point.y);
        }

        internal bool AABBIntersectsSegment(DVector3 pa, DVector3 pb)
        {
            // Segments no longer than 0.1 are judged by their endpoints alone; longer ones are
            // walked from pa toward pb in steps, and each sample point is tested with Contains.
            var length = DMath.GetVerticalDistance(pa.x, pa.y, pb.x, pb.y);
            if (length > dfloat.f0_1)
            {
                var dir = pb - pa;
                dir.Normalize();

                // The step is a quarter of the shorter side, but at least 0.1. For a 2 by 2 box
                // the step is 0.5, and a length of 3 gives (int)(6 + 0.1) = 6, so samples sit at
                // 0, 0.5, ... 3 along the segment, the last one on pb.
                var sample_len = DMath.Min(XSideLen, ZSideLen) / dfloat.f4;
                if (sample_len < dfloat.f0_1) sample_len = dfloat.f0_1;
                int sample_count = (int)(length / sample_len + dfloat.f0_1);
                for (int i = 0; i <= sample_count; i++)
                {
                    var intersection_pos = pa + dir * sample_len * (dfloat)i;
                    if (Contains(intersection_pos)) return true;
                }
            }
            else
            {
                if (Contains(pa) || Contains(pb))
                    return true;
            }

            return false;
        }

        internal bool Intersects(Bounds2D other)
        {
            // 顶点
            if (Contains(other.BL) ||
                Contains(other.BR) ||
                Contains(other.TL) ||
                Contains(other.TR))
            {
                return true;
            }
            // 此区域是否在其内
            else if (other.Top > Top && other.Bottom < Bottom &&
                other.Left < Left && other.Right > Right)
            {
                return true;
            }
            // 其是否在此区域内
            else if (Top > other.Top && Bottom < other.Bottom &&
                Left < other.Left && Right > other.Right)
            {
                return true;
            }
            // 两区域在两轴上均有重叠
            else if (Left <= other.Right && other.Left <= Right &&
                Bottom <= other.Top && other.Bottom <= Top)
            {
                // The <= tests also count rectangles that only touch along an edge or at a corner.
                return true;
            }

            return false;
        }
    }
}
