/*
 * Base for colliders that keep their shape in local coordinates and carry a world position and a
 * rotation. Contains converts a world point with ToLocal before the subclass test, and ToWorld
 * does the reverse for subclasses that build world data. Intersects reports a hit when any corner
 * of the bounds lies in the shape and otherwise defers to the subclass edge test.
 */
using System.Collections.Generic;
using IntMath;

namespace ElnoNia
{
    public abstract class sCollider
    {
        /// <summary>
        /// 位置信息
        /// </summary>
        private DVector3 mPosition;

        /// <summary>
        /// 旋转信息。水平面与Z正方向夹角
        /// </summary>
        private dfloat mRotation;

        /// <summary>
        /// 本地化时需要的旋转角度
        /// </summary>
        private dfloat mRotationInverse;

        public abstract EColliderType GetColliderType();

        protected abstract bool _Contains(DVector3 local_point);

        public abstract Bounds2D GetAABB();

        public abstract bool _AnyLineInBounds(Bounds2D bounds);

        public DVector3 Position
        {
            get { return mPosition; }
        }

        public dfloat Rotation
        {
            get { return mRotation; }
        }

        public void SetPosition(DVector3 position)
        {
            mPosition = position;
        }

        /// <summary>
        /// mRotationInverse is updated here along with mRotation, and ToLocal reads it, so both
        /// stay in step only when rotation is set through this method.
        /// </summary>
        public void SetRotation(dfloat up_angle)
        {
            mRotation = up_angle;
            mRotationInverse = -mRotation;
        }

        public bool Contains(DVector3 point)
        {
            return _Contains(ToLocal(point));
        }

        public bool Intersects(Bounds2D bounds)
        {
            DVector2 a = bounds.Min, b = bounds.Max;

            //点包函
            if (Contains(bounds.TL)
                || Contains(bounds.TR)
                || Contains(bounds.BR)
                || Contains(bounds.BL)
                )
            {
                return true;
            }

            return _AnyLineInBounds(bounds);
        }


        public override string ToString()
        {
            return string.Format("Pos {0},{1},{2}, Rotate {3}.", 
                mPosition.x.ToString("f4"), mPosition.y.ToString("f4"), mPosition.z.ToString("f4"), mRotation);
        }

        /// <summary>
        /// The default does nothing and leaves pt_list as it was passed in.
        /// </summary>
        public virtual void GetPointListForDraw(System.Collections.Generic.List<DVector3> pt_list)
        {
        }

        public virtual void GetMeshData(List<DVector3> vt_list, List<DVector2> uv_list, List<int> tgl_list)
        {
        }

        /// <summary>
        /// Subtracts the position first and then turns by the inverse angle, undoing ToWorld's
        /// rotate-then-add.
        /// </summary>
        protected DVector3 ToLocal(DVector3 point)
        {
            return UtilCollision.Rotate(point - mPosition, mRotationInverse);
        }

        protected DVector3 ToWorld(DVector3 local_point)
        {
            return UtilCollision.Rotate(local_point, mRotation) + mPosition;
        }
    }
}
