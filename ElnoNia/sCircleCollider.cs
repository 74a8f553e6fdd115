/*
 * Implements a circular collider around a local center with a fixed radius. Containment is a
 * distance test in local space, and the AABB is the square of side twice the radius around the
 * center moved to world space. Overlap with a Bounds2D is settled in stages: a square-versus-rect
 * rejection through FRect, then the circle center inside the rect, then points sampled along each
 * rect edge. Outline and mesh points stay in local coordinates.
 */
using System;
using System.Collections.Generic;
using IntMath;
using CyroZa;
using JALNEDOR;

namespace ElnoNia
{
    /// <summary>
    /// 圆形碰撞区
    /// </summary>
    public class sCircleCollider : sCollider
    {
        /// <summary>
        /// 本地中心点
        /// </summary>
        private DVector3 mCenter;

        /// <summary>
        /// 半径
        /// </summary>
        private dfloat mRadius;

        public dfloat GetRadius()
        {
            return mRadius;
        }

        public sCircleCollider(DVector3 center, dfloat radius)
        {
            Reset(center, radius);
        }

        /// <summary>
        /// Overwrites center and radius; the constructor also goes through here.
        /// </summary>
        public void Reset(DVector3 center, dfloat radius)
        {
            mCenter = center;
            mRadius = radius;
        }

        public override EColliderType GetColliderType()
        {
            return EColliderType.Circle;
        }

        public override void GetPointListForDraw(List<DVector3> pt_list)
        {
            pt_list.Clear();

            // 37 points, 10 degrees apart; point 36 repeats point 0, closing the outline around
            // mCenter.
            for (int i = 0; i <= 36; i++)
            {
                dfloat angle = (dfloat)i * (dfloat)10;
                var dir = DMath.AngleToDirLeftHandV3(angle, dfloat.zero);
                dir.Normalize();
                dir *= mRadius;
                pt_list.Add(mCenter + dir);
            }
        }

        public override void GetMeshData(List<DVector3> vt_list, List<DVector2> uv_list, List<int> tgl_list)
        {
            var uv_center = new DVector2(dfloat.f0_5, dfloat.f0_5);
            vt_list.Add(mCenter);
            uv_list.Add(uv_center);

            // 0.49 rather than 0.5 keeps the rim UVs just inside the 0 to 1 range.
            dfloat uv_r = (dfloat)"0.49";

            //生成一个圆
            for (int i = 0; i < 60; ++i)
            {
                dfloat angle = (dfloat)i * (dfloat)6;

                var pt = DMath.AngleToDirLeftHandV3(angle, dfloat.zero);
                pt.Normalize();
                var pt2 = mCenter + pt * mRadius;

                vt_list.Add(pt2);

                var uv = uv_center + new DVector2(pt.x, pt.y) * uv_r;
                uv_list.Add(uv);


                //三角形
                int vt2_idx = i + 1;
                // Fan triangles run from center vertex 0 across rim vertices 1 to 60; the last one
                // wraps, since i 59 gives (60 % 60) + 1 = 1. Indices assume vt_list starts empty.
                int vt3_idx = (i + 1) % 60 + 1;

                tgl_list.Add(0);
                tgl_list.Add(vt2_idx);
                tgl_list.Add(vt3_idx);
            }
        }

        public override string ToString()
        {
            var msg = base.ToString();
            var world = ToWorld(mCenter);
            return string.Format("Circle Collider : {0}, center {1}, {2}, radius {3}. X range {4} ~ {5}, Z range {6} ~ {7}", 
                msg, world.x.ToString("f4"), world.y.ToString("f4"), mRadius.ToString("f4"), (world.x - mRadius).ToString("f4"), (world.x + mRadius).ToString("f4"),
                (world.y - mRadius).ToString("f4"), (world.y + mRadius).ToString("f4"));
        }

        protected override bool _Contains(DVector3 local_point)
        {
            // Uses the full vector length, z included; points on the rim count as inside.
            return (local_point - mCenter).magnitude <= mRadius;
        }

        public override Bounds2D GetAABB()
        {
            var center_pos = ToWorld(mCenter);
            return new Bounds2D(center_pos, new DVector2(mRadius * dfloat.f2, mRadius * dfloat.f2));
        }

        public override bool _AnyLineInBounds(Bounds2D bounds)
        {
            var center_pos = ToWorld(mCenter);
            //有交点，只能由线段按个量定。
            DVector2 a = bounds.Min, b = bounds.Max;

            if (a.x > b.x || a.y > b.y)
            {
                Singleton<LogHelper>.Inst.Log.ErrorFormat("Exp2230985 Invalid small and big point ! Small '{0}', Big '{1}'.", a, b);
            }

            // The circle's bounding square; if it misses the rect, no sampling runs.
            var my_rect = new FRect(center_pos.x - mRadius, center_pos.y - mRadius,
                center_pos.x + mRadius, center_pos.y + mRadius);

            var other_rect = new FRect(bounds.Min.x, bounds.Min.y,
                bounds.Max.x, bounds.Max.y);

            if (my_rect.HitTest(other_rect))
            {
                // A circle lying wholly inside the rect touches no edge, so this center test is
                // what catches that case.
                if (other_rect.HitByPoint(center_pos.x, center_pos.y)) return true;
                dfloat sample_interval = dfloat.f0_25;
                // Left, right, bottom and top edges of bounds in turn, sampled about every 0.25
                // units.
                if (IsLineHitCircle(a.x, a.y, a.x, b.y, sample_interval, center_pos, mRadius)) return true;
                if (IsLineHitCircle(b.x, a.y, b.x, b.y, sample_interval, center_pos, mRadius)) return true;
                if (IsLineHitCircle(a.x, a.y, b.x, a.y, sample_interval, center_pos, mRadius)) return true;
                if (IsLineHitCircle(a.x, b.y, b.x, b.y, sample_interval, center_pos, mRadius)) return true;
            }
            return false;
        }

        static bool IsLineHitCircle(dfloat x1, dfloat y1, dfloat x2, dfloat y2, dfloat sample_interval, DVector3 center_pos, dfloat radius)
        {
            // count is the length over the interval rounded to nearest, at least 2, and count + 1
            // points are tested with both ends included: length 1 gives 4 steps at 0, 0.25, ... 1,
            // and length 0.3 gives 1, which is raised to 2, so 3 points.
            dfloat length = DMath.GetVerticalDistance(x1, y1, x2, y2);
            int count = (int)(length / sample_interval + dfloat.f0_5);
            if (count < 2) count = 2;
            dfloat x_len = (x2 - x1) / (dfloat)count, y_len = (y2 - y1) / (dfloat)count;
            for (int i = 0; i <= count; i++)
            {
                dfloat x = x1 + (dfloat)i * x_len;
                dfloat y = y1 + (dfloat)i * y_len;
                if (IsPointInCircle(x, y, center_pos, radius)) return true;
            }

            return false;
        }

        static bool IsPointInCircle(dfloat x, dfloat y, DVector3 center, dfloat radius)
        {
            dfloat x_dis = x - center.x, y_dis = y - center.y;
            // Compares squared distances, so no square root is needed; points exactly on the
            // circle count.
            if (x_dis * x_dis + y_dis * y_dis <= radius * radius) return true;
            else return false;
        }
    }
}
