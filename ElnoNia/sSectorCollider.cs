/*
 * Implements a sector collider: a wedge of mRadius around mCenter, spread evenly by mAngle on both
 * sides of the forward direction in local space. The constructor precomputes arc points every 3
 * degrees from minus to plus half the angle, and both the outline and the mesh are built from that
 * array. Containment checks distance and the angle from forward, and the AABB is the square around
 * the full circle. _AnyLineInBounds returns false, so sCollider.Intersects finds a hit only when a
 * corner of the bounds lies inside the sector.
 */
using System;
using System.Collections.Generic;
using IntMath;

namespace ElnoNia
{
    /// <summary>
    /// 扇型碰撞区
    /// </summary>
    public class sSectorCollider : sCollider
    {
        private DVector3 mCenter;
        private dfloat mRadius;
        private dfloat mAngle;

        /// <summary>
        /// leftup for z, right for x
        /// </summary>
        private DVector3 mStartPointLocal;

        /// <summary>
        /// leftup for z, right for x
        /// </summary>
        private DVector3 mEndPointLocal;

        DVector3[] mPoints;

        public dfloat GetRadius()
        {
            return mRadius;
        }

        public dfloat GetAngle()
        {
            return mAngle;
        }

        /// <summary>
        /// 扇形碰撞区。以中心点为原点,y轴上的为0度,顺时针为正数,旋转约定为y轴正方向,圆心角范围(0,180]
        /// </summary>
        /// <param name="center">中心点位置</param>
        /// <param name="radius">扇形半径</param>
        /// <param name="angle">扇形圆心角</param>
        public sSectorCollider(DVector3 center, dfloat radius, dfloat angle)
        {
            // Zero or negative angles throw before any field is set.
            if (angle <= dfloat.zero) throw new Exception("扇形角度不能小于等于0");

            mCenter = center;
            mRadius = radius;
            mAngle = angle;

            dfloat half_angle = -mAngle * dfloat.f0_5;
            dfloat full_angle = mAngle * dfloat.f0_5;

            mStartPointLocal = UtilCollision.Rotate(DVector3.forward * mRadius, half_angle);
            mEndPointLocal = UtilCollision.Rotate(DVector3.forward * mRadius, full_angle);

            // The first loop only counts steps so the array can be sized, and cout starts at 1 to
            // leave room for the exact end point. Angle 90 steps from -45 to 42, which is 30
            // points, plus 45 for 31 in all; angle 10 gives -5, -2, 1, 4 and then 5.
            int part_len = 3;
            int cout = 1;

            for (dfloat i = half_angle; i < full_angle; i += (dfloat)part_len)
            {
                cout++;
            }

            mPoints = new DVector3[cout];
            int idx = 0;
            for (dfloat i = half_angle; i < full_angle; i += (dfloat)part_len)
            {
                mPoints[idx++] = UtilCollision.Rotate(DVector3.forward * mRadius, i);
            }

            mPoints[idx++] = UtilCollision.Rotate(DVector3.forward * mRadius, full_angle);
        }

        public override EColliderType GetColliderType()
        {
            return EColliderType.Sector;
        }

        public override void GetPointListForDraw(List<DVector3> pt_list)
        {
            pt_list.Clear();
            pt_list.Add(mCenter);
            for (int i = 0; i < mPoints.Length; ++i)
                pt_list.Add(mPoints[i]);
            pt_list.Add(mCenter);
        }

        public override void GetMeshData(List<DVector3> vt_list, List<DVector2> uv_list, List<int> tgl_list)
        {
            vt_list.Add(mCenter);
            uv_list.Add(new DVector2(dfloat.f0_5, dfloat.zero));

            // Rim UVs run u from 0 up to (n - 1) / n at v 1, while the center sits at (0.5, 0);
            // triangles fan from vertex 0 across each consecutive rim pair, n - 1 of them, with
            // indices that assume vt_list starts empty.
            dfloat part = dfloat.f1 / (dfloat)mPoints.Length;
            for (int i = 0; i < mPoints.Length; ++i)
            {
                vt_list.Add(mPoints[i]);
                dfloat part_y = (dfloat)i * part;
                var uv = new DVector2(part_y, dfloat.f1);
                uv_list.Add(uv);

                if (i + 1 < mPoints.Length)
                {
                    int idx = i + 1;
                    tgl_list.Add(0);
                    tgl_list.Add(idx);
                    tgl_list.Add(idx + 1);
                }
            }
        }

        public override string ToString()
        {
            var msg = base.ToString();
            return string.Format("Sector collider : {0}, center {1}, radius {2}, angle {3}.", msg, mCenter, mRadius, mAngle);
        }

        protected override bool _Contains(DVector3 local_point)
        {
            var dir = local_point - mCenter;
            var angle = DVector3.Angle(DVector3.forward, dir);
            // Both limits are inclusive; the angle from forward is the same on either side, so it
            // is compared with half the spread.
            return dir.magnitude <= mRadius && angle <= mAngle * dfloat.f0_5;
        }

        public override Bounds2D GetAABB()
        {
            var center_pos = ToWorld(mCenter);
            return new Bounds2D(center_pos, new DVector2(mRadius * dfloat.f2, mRadius * dfloat.f2));
        }

        public override bool _AnyLineInBounds(Bounds2D bounds)
        {
            return false;
        }

        static bool IsPointInScetor(DVector3 sector_center, dfloat radius, dfloat start_angle, dfloat end_angle, DVector3 point)
        {
            return false;
        }
    }
}
