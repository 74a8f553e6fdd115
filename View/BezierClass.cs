/*
 * Turns a list of control points into 100 sampled Bézier positions in mPtList, optionally followed
 * by a mirrored copy. InitbyBessel drives the sampling by calling Bezier once per sample. Bezier
 * reduces the point list by linear interpolation until one point is left. MirrorPointOnXDir
 * reflects each earlier sample across the x of the last sample.
 */
using UnityEngine;
using System.Collections.Generic;

public class BezierClass
{
    private const int pointCount = 100;

    public List<Vector3> mPtList = new List<Vector3>();

    public void InitbyBessel(List<Vector3> wayPoint, bool bSymmetry = false)
    {
        if (wayPoint == null || wayPoint.Count <= 0)
        {
            return;
        }
        // The list is cleared only after the input check, so null or empty input leaves the
        // previous samples untouched.
        mPtList.Clear();

        //坐标点数据
        Vector3 vec = Vector3.zero;
        for (int i = 0; i < pointCount; i++)
        {         
            // t runs from 0 to 0.99 because the divisor is 100 and i stops at 99, so the last
            // control point itself is not among the samples.
            vec = this.Bezier(i / 100f, wayPoint);
            mPtList.Add(vec);
        }

        //坐标点对称处理
        if (bSymmetry)
        {
            // The axis is the last sample's x. Samples 98 down to 0 are reflected and appended in
            // that order, giving 199 points that continue outward from the axis.
            float center_x = mPtList[pointCount - 1].x;
            for (int i = 1; i < pointCount; i++)
            {
                Vector3 src = mPtList[pointCount - 1 - i];          
                Vector3 mirror = MirrorPointOnXDir(src, center_x);
                mPtList.Add(mirror);
            }
        }
    }

    /// <summary>
    /// Return a position on the bezier curve using Bernstein polynomials.
    /// </summary>
    public Vector3 Bezier ( float t, List<Vector3> pVec3 )
    {
        // Base case: a single remaining point is the curve position at t. An empty list reaches
        // pVec3[0] and throws.
        if (pVec3.Count < 2)
        {
            return pVec3[0];
        }
        List<Vector3> newPVec3 = new List<Vector3>();
        Vector3 vec3 = Vector3.zero;
        for (int i = 0; i < pVec3.Count - 1; i++)
        {
            // Each pass replaces n points with n-1 interpolated points. For example,
            // (0,0),(2,0),(2,2) at t=0.5 gives (1,0),(2,1), then (1.5,0.5).
            vec3 = (1 - t) * pVec3[i] + t * pVec3[i + 1];
            newPVec3.Add(vec3);
        }
        return Bezier(t, newPVec3);
    }

    public Vector3 MirrorPointOnXDir(Vector3 src, float center_x)
    {
        Vector3 vec=Vector3.zero;
        float dis_x = src.x - center_x;       
        // Example: src.x 3 and center_x 5 give dis_x -2, so mirror_x is 7; y and z are kept.
        float mirror_x = -dis_x + center_x;
        vec.x = mirror_x;
        vec.y = src.y;
        vec.z = src.z;

        return vec;
    }
}
