/*
 * Stores an axis-aligned rectangle as its small and big corner coordinates and offers size,
 * center, corner and outline queries, in-place resizing and overlap tests. ZSmall and ZBig read
 * the y fields, so the second axis is the same whether it is called y or z. Nothing enforces small
 * <= big; IsValid reports whether that holds, and Width and Height come out negative when it does
 * not. sCircleCollider builds two of these and runs HitTest as a quick rejection before its finer
 * sampling.
 */
using System.Collections.Generic;
using IntMath;

namespace ElnoNia
{
    public struct FRect
    {
        private dfloat mXSmall;
        private dfloat mYSmall;
        private dfloat mXBig;
        private dfloat mYBig;

        public override string ToString()
        {
            return string.Format("{0}, {1}  ~  {2}, {3}.", mXSmall, mYSmall, mXBig, mYBig);
        }



        public dfloat XSmall { get { return mXSmall; } }
        public dfloat ZSmall { get { return mYSmall; } }
        public dfloat XBig { get { return mXBig; } }
        public dfloat ZBig { get { return mYBig; } }
        public dfloat Width
        {
            get
            {
                return mXBig - mXSmall;
            }
        }
        public dfloat Height
        {
            get
            {
                return mYBig - mYSmall;
            }
        }

        public DVector3 CenterV3
        {
            get
            {
                // Same value as Center, computed by dividing by two instead of multiplying by one
                // half.
                return new DVector3((mXSmall + mXBig) / dfloat.f2, (mYSmall + mYBig) / dfloat.f2, 0);
            }
        }

        /// <summary>
        /// Scales about the center: (0, 0)-(4, 2) with scale 2 gives center (2, 1) and size (8, 4),
        /// so the bounds run from (-2, -1) to (6, 3).
        /// </summary>
        public Bounds2D ToBounds2D(dfloat scale)
        {
            return new Bounds2D(CenterV3, new DVector2(Width * scale, Height * scale));
        }





        public DVector2 BottomLeft
        {
            get
            {
                return new DVector2(mXSmall, mYSmall);
            }
        }

        public DVector2 BottomRight
        {
            get
            {
                return new DVector2(mXBig, mYSmall);
            }
        }

        public DVector2 TopLeft
        {
            get
            {
                return new DVector2(mXSmall, mYBig);
            }
        }

        public DVector2 TopRight
        {
            get
            {
                return new DVector2(mXBig, mYBig);
            }
        }

        /// <summary>
        /// Clears res_list and then adds BL, BR, TR, TL and BL again, so each consecutive pair is
        /// one edge and the outline closes on itself.
        /// </summary>
        public void GetPointListForSeg(ICollection<DVector2> res_list)
        {
            res_list.Clear();

            res_list.Add(BottomLeft);
            res_list.Add(BottomRight);
            res_list.Add(TopRight);
            res_list.Add(TopLeft);
            res_list.Add(BottomLeft);
        }

        public DVector3 Center
        {
            get
            {
                return new DVector3((mXSmall + mXBig) * dfloat.f0_5, (mYSmall + mYBig) * dfloat.f0_5, 0);
            }
        }

        /// <summary>
        /// Builds a square of side 2 * radius centered on (x, y).
        /// </summary>
        public FRect(dfloat x, dfloat y, dfloat radius)
        {
            mXSmall = x - radius;
            mYSmall = y - radius;
            mXBig = x + radius;
            mYBig = y + radius;
        }

        public FRect(dfloat x_small, dfloat z_small, dfloat x_big, dfloat z_big)
        {
            mXSmall = x_small;
            mYSmall = z_small;
            mXBig = x_big;
            mYBig = z_big;
        }

        public FRect(DVector3 center, dfloat w, dfloat h)
        {
            mXSmall = center.x - w * dfloat.f0_5;
            mYSmall = center.y - h * dfloat.f0_5;
            mXBig = center.x + w * dfloat.f0_5;
            mYBig = center.y + h * dfloat.f0_5;
        }

        public FRect(DVector2 center, dfloat w, dfloat h)
        {
            mXSmall = center.x - w * dfloat.f0_5;
            mYSmall = center.y - h * dfloat.f0_5;
            mXBig = center.x + w * dfloat.f0_5;
            mYBig = center.y + h * dfloat.f0_5;
        }

        public void Set(dfloat x_small, dfloat z_small, dfloat x_big, dfloat z_big)
        {
            mXSmall = x_small;
            mYSmall = z_small;
            mXBig = x_big;
            mYBig = z_big;
        }

        /// <summary>
        /// Keeps the center and multiplies each half extent by scale: (0, 0)-(4, 2) with scale 0.5
        /// becomes (1, 0.5)-(3, 1.5).
        /// </summary>
        public void Scale(dfloat scale)
        {
            var center = Center;
            var w = Width * dfloat.f0_5 * scale;
            var h = Height * dfloat.f0_5 * scale;
            mXSmall = center.x - w;
            mYSmall = center.y - h;
            mXBig = center.x + w;
            mYBig = center.y + h;
        }

        /// <summary>
        /// 上下左右各扩展一定长度
        /// </summary>
        /// <param name="dx"></param>
        /// <param name="dz"></param>
        public void Spread(dfloat dx, dfloat dz)
        {
            // Both checks run before any field changes, so a rejected call leaves the rect as it
            // was. A negative dx or dz shrinks it: width 4 with dx -2 gives width 0 and is
            // applied, while dx -2.5 would give -1 and is refused.
            if ((Width + dx + dx) < dfloat.zero) return;
            if ((Height + dz + dz) < dfloat.zero) return;

            mXSmall -= dx;
            mYSmall -= dz;
            mXBig += dx;
            mYBig += dz;
        }





        /// <summary>
        /// 左下角的点要小于右上角的点
        /// </summary>
        /// <returns></returns>
        public bool IsValid()
        {
            if (mXSmall <= mXBig && mYSmall <= mYBig) return true;
            else return false;
        }





        public bool HitByPoint(dfloat x, dfloat y)
        {
            // Inclusive on all four edges, so points on the border count as hits.
            if (x >= mXSmall && x <= mXBig && y >= mYSmall && y <= mYBig) return true;
            else return false;
        }

        /// <summary>
        /// Any corner of either rect inside the other covers most overlaps; the two containment
        /// branches then check whether one rect encloses the other, and the last test on both axes
        /// catches rects that cross with no corner inside.
        /// </summary>
        public bool HitTest(FRect other)
        {
            if (other.HitByPoint(mXSmall, mYBig) || other.HitByPoint(mXSmall, mYSmall) ||
                other.HitByPoint(mXBig, mYBig) || other.HitByPoint(mXBig, mYSmall) ||
                HitByPoint(other.mXSmall, other.mYBig) || HitByPoint(other.mXSmall, other.mYSmall)
                || HitByPoint(other.mXBig, other.mYBig) || HitByPoint(other.mXBig, other.mYSmall))
            {
                return true;
            }
            else if (other.mYBig >= mYBig && other.mYSmall <= mYSmall &&
                other.mXSmall <= mXSmall && other.mXBig >= mXBig)
            {
                return true;
            }
            else if (mYBig >= other.mYBig && mYSmall <= other.mYSmall &&
                mXSmall <= other.mXSmall && mXBig >= other.mXBig)
            {
                return true;
            }

            // Inclusive comparisons, so rects that share only an edge or a corner still hit.
            return other.mXSmall <= mXBig && other.mXBig >= mXSmall &&
                other.mYSmall <= mYBig && other.mYBig >= mYSmall;
        }
    }

}
