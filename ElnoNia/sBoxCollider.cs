/*
 * Implements a rectangular collider whose four corners are kept in local space around the center
 * given at construction, with z left at zero. Point tests run on the unrotated local corners after
 * sCollider converts the point to local space, while the world AABB and the edge tests first move
 * each corner into world space with ToWorld. Drawing and mesh output stay in local coordinates.
 */
using System.Collections.Generic;
using IntMath;
using CyroZa;
using JALNEDOR;

namespace ElnoNia
{
    /// <summary>
    /// 盒子碰撞区
    /// </summary>
    public class sBoxCollider : sCollider
    {
        DVector3 TL;
        DVector3 TR;
        DVector3 BR;
        DVector3 BL;

        public dfloat GetWidth()
        {
            return TR.x - TL.x;
        }

        public dfloat GetLength()
        {
            return TR.y - BR.y;
        }

        /// <summary>
        /// Only x and y of each corner are set: center (0, 0) with size (2, 4) gives TL (-1, 2), TR
        /// (1, 2), BR (1, -2) and BL (-1, -2).
        /// </summary>
        public sBoxCollider(DVector3 center, DVector2 size)
        {
            DVector3 local_pos = center;
            dfloat width = size.x;
            dfloat length = size.y;

            var halfWidth = width * dfloat.f0_5;
            var halfLength = length * dfloat.f0_5;

            TL.x = local_pos.x - halfWidth;
            TL.y = local_pos.y + halfLength;

            TR.x = local_pos.x + halfWidth;
            TR.y = local_pos.y + halfLength;

            BR.x = local_pos.x + halfWidth;
            BR.y = local_pos.y - halfLength;

            BL.x = local_pos.x - halfWidth;
            BL.y = local_pos.y - halfLength;
        }

        public override EColliderType GetColliderType()
        {
            return EColliderType.Box;
        }

        public override void GetPointListForDraw(List<DVector3> pt_list)
        {
            pt_list.Clear();

            pt_list.Add(BL);
            pt_list.Add(BR);
            pt_list.Add(TR);
            pt_list.Add(TL);
            pt_list.Add(BL);
        }

        /// <summary>
        /// Triangle indices start at 0, so they match the added vertices only when vt_list starts
        /// empty; the two triangles are BL, TL, BR and BR, TL, TR.
        /// </summary>
        public override void GetMeshData(List<DVector3> vt_list, List<DVector2> uv_list, List<int> tgl_list)
        {
            vt_list.Add(BL);
            uv_list.Add(new DVector2(dfloat.zero, dfloat.zero));

            vt_list.Add(BR);
            uv_list.Add(new DVector2(dfloat.f1, dfloat.zero));

            vt_list.Add(TL);
            uv_list.Add(new DVector2(dfloat.zero, dfloat.f1));

            vt_list.Add(TR);
            uv_list.Add(new DVector2(dfloat.f1, dfloat.f1));

            tgl_list.Add(0);
            tgl_list.Add(2);
            tgl_list.Add(1);

            tgl_list.Add(1);
            tgl_list.Add(2);
            tgl_list.Add(3);
        }

        public override string ToString()
        {
            var msg = base.ToString();
            return string.Format("Box Collider : {0}, TL {1}, TR {2}, BL {3}, BR {4}.",
                msg, TL, TR, BL, BR);
        }

        protected override bool _Contains(DVector3 local_point)
        {
            // Inclusive on every edge and done in local coordinates, so the box rotation plays no
            // part in this test.
            return local_point.x >= TL.x && local_point.x <= TR.x &&
                local_point.y <= TL.y && local_point.y >= BL.y;
        }

        /// <summary>
        /// All four corners are rotated, and this box spans the smallest and largest of them.
        /// </summary>
        public override Bounds2D GetAABB()
        {
            var world_bl = ToWorld(BL);
            var world_tr = world_bl;
            foreach (var corner in new[] { ToWorld(TR), ToWorld(TL), ToWorld(BR) })
            {
                if (corner.x < world_bl.x) world_bl.x = corner.x;
                if (corner.y < world_bl.y) world_bl.y = corner.y;
                if (corner.x > world_tr.x) world_tr.x = corner.x;
                if (corner.y > world_tr.y) world_tr.y = corner.y;
            }
            // Center and size come from the smallest and largest corner values found above, so the
            // Bounds2D rebuilt from them has exactly that extent.
            var world_center = (world_bl + world_tr) * dfloat.f0_5;
            var res = new Bounds2D(world_center, new DVector2(DMath.Abs(world_tr.x - world_bl.x), DMath.Abs(world_tr.y - world_bl.y)));

            if (res.Min.x > res.Max.x || res.Min.y > res.Max.y)
                Singleton<LogHelper>.Inst.Log.ErrorFormat(
                    "Info16709002 Invalid bound box. Min pos '{0}', Max pos '{1}'.", res.Min, res.Max);

            return res;
        }

        /// <summary>
        /// Each of the four world-space edges is sampled against bounds; sCollider.Intersects calls
        /// this only after no corner of bounds fell inside the box.
        /// </summary>
        public override bool _AnyLineInBounds(Bounds2D bounds)
        {
            var worldTL = ToWorld(TL);
            var worldTR = ToWorld(TR);
            var worldBR = ToWorld(BR);
            var worldBL = ToWorld(BL);
            if (bounds.AABBIntersectsSegment(worldTL, worldTR)
                || bounds.AABBIntersectsSegment(worldTR, worldBR)
                || bounds.AABBIntersectsSegment(worldBR, worldBL)
                || bounds.AABBIntersectsSegment(worldBL, worldTL)
            )
            {
                return true;
            }

            return false;
        }
    }
}
