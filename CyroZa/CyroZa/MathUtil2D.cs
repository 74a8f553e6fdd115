using System;
using IntMath;
using UnityEngine;

namespace CyroZa
{
    /// <summary>
    /// Float forms of the plane math, with the convention of IntMath.DMath: yaw in radians
    /// [0, 2π), yaw 0 faces +y, positive yaw turns counterclockwise, dir = (-sin, cos).
    /// Also the conversions between the fixed-point vectors and the engine's.
    /// </summary>
    public static class MathUtil2D
    {
        const float TwoPI = 2f * (float)Math.PI;

        public static Vector3 ToVector3(this DVector3 v)
        {
            return new Vector3((float)v.x, (float)v.y, (float)v.z);
        }

        public static DVector3 ToDVector3(Vector3 v)
        {
            return new DVector3((dfloat)v.x, (dfloat)v.y, (dfloat)v.z);
        }

        public static DVector3 StringToDVector3(this string s)
        {
            return DVector3.Parse(s);
        }

        public static DVector2 ToDVector2(DVector3 v)
        {
            return new DVector2(v.x, v.y);
        }

        public static float NormalizeYaw(float yaw)
        {
            float r = yaw % TwoPI;
            return r < 0 ? r + TwoPI : r;
        }

        // z is not used: the yaw is on the plane.
        public static float DirToYawLeftHand(Vector2 dir, float z)
        {
            return NormalizeYaw((float)Math.Atan2(-dir.x, dir.y));
        }

        public static Vector2 YawToDirLeftHand(float yaw)
        {
            return new Vector2(-(float)Math.Sin(yaw), (float)Math.Cos(yaw));
        }

        public static Vector2 AngleToDirLeftHand(float angle)
        {
            return YawToDirLeftHand(angle * (float)Math.PI / 180f);
        }

        public static float GetVerticalDistanceV2(Vector2 a, Vector2 b)
        {
            return Vector2.Distance(a, b);
        }
    }

    /// <summary>
    /// Integer rectangle on the grid, corners inclusive. invalid is empty, so that growing it by
    /// SetXSmall/SetXBig/SetZSmall/SetZBig from the first point on gives the bounds of the points.
    /// </summary>
    public struct RectI2
    {
        public static RectI2 invalid { get { return new RectI2(int.MaxValue, int.MaxValue, int.MinValue, int.MinValue); } }

        public int XSmall { get; private set; }
        public int ZSmall { get; private set; }
        public int XBig { get; private set; }
        public int ZBig { get; private set; }

        public RectI2(int x_small, int z_small, int x_big, int z_big)
        {
            XSmall = x_small; ZSmall = z_small; XBig = x_big; ZBig = z_big;
        }

        public void SetXSmall(int v) { XSmall = v; }
        public void SetXBig(int v) { XBig = v; }
        public void SetZSmall(int v) { ZSmall = v; }
        public void SetZBig(int v) { ZBig = v; }

        public bool HitTest(int x, int z)
        {
            return x >= XSmall && x <= XBig && z >= ZSmall && z <= ZBig;
        }

        public bool HitTest(Vector2Int p) { return HitTest(p.x, p.y); }
    }

    /// <summary>
    /// Fixed-point rectangle given by its bottom-left and top-right corners.
    /// </summary>
    public struct DRect
    {
        public DVector3 BottomLeft;
        public DVector3 TopRight;

        public DRect(DVector3 bottom_left, DVector3 top_right)
        {
            BottomLeft = bottom_left;
            TopRight = top_right;
        }
    }
}
