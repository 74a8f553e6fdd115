/*
 * Moves an object along a precomputed curve toward targetV3. Start derives a midpoint offset and
 * samples DotCount01 points with a cubic Bezier construction. Update steps the position from point
 * to point on a timer and hides the object once it is within 0.001 units of targetV3.
 */
using IntMath;
using UnityEngine;
using UnityEngine.UI;
using CyroZa;
using View;
using System.Collections.Generic;

public class GoldParabola : MonoBehaviour {
    public int DotCount01 = 60;
    public float DotCount02;
    public float MoveSpeed = 1f;
    public float Timer = 0;
    public float Time1 = 0;
    public float Time2 = 1.0f;
    public List<Vector3> mPoints = new List<Vector3>();
    private int i = 0;

    public float Timer2 = 0;
    public Vector3 t1;
    public Vector3 targetV3;

    public Vector3 moveV3 = Vector3.zero;//中间位移

    Text mText_Gold;

    void Start()
    {
        moveV3 = transform.localPosition - targetV3;
        // DotCount01 / 2 is integer division done before the float store, so the default 60 gives
        // 30, and 61 would also give 30.
        DotCount02 = DotCount01 / 2;
        ThreeOrderMov();
    }

    void Update()
    {
        if (Vector3.Distance(transform.position, targetV3) <= 0.001f)
        {
            transform.gameObject.SetActive(false);
        }
        Timer2 += Time.deltaTime;
        // Stepping happens only in frames where Timer2 has passed Time2 (1 s by default), and
        // Timer2 is reset afterwards.
        if (Timer2 > Time2)
        {
            Timer += Time.deltaTime;
            if (Timer > Time1)
            {
                i++;
                // The index wraps to 0 before reaching the last point, because i + 1 must stay a
                // valid index. The object then restarts from the start of the curve.
                if (i >= mPoints.Count - 1)
                {
                    i = 0;                    
                }
                Timer = 0;
                // With MoveSpeed at 1 the Lerp returns mPoints[i + 1] exactly, so each step jumps
                // straight to the next sample.
                transform.position = Vector3.Lerp(mPoints[i], mPoints[i + 1], MoveSpeed);
            }
            Timer2 = 0;
        }
    }

    /// <summary>
    /// 3段曲线
    /// </summary>
    public void ThreeOrderMov()
    {
        mPoints = new List<Vector3>();
        for (int i = 0; i < DotCount01; i++)
        {
            // Three rounds of nested Lerp give a cubic Bezier. Its control points are the current
            // position, half of moveV3, a fifth of moveV3 and targetV3. With the defaults, the
            // parameter i / DotCount02 advances by 1/30 per point.
            Vector3 p0p1 = Vector3.Lerp(transform.position, moveV3 * 0.5f, i / DotCount02);
            Vector3 p1p2 = Vector3.Lerp(moveV3 * 0.5f, moveV3 * 0.2f, i / DotCount02);
            Vector3 p2p3 = Vector3.Lerp(moveV3 * 0.2f, targetV3, i / DotCount02);

            Vector3 p01_p12 = Vector3.Lerp(p0p1, p1p2, i / DotCount02);
            Vector3 p12_p23 = Vector3.Lerp(p1p2, p2p3, i / DotCount02);

            Vector3 bezeirPoint = Vector3.Lerp(p01_p12, p12_p23, i / DotCount02);
            mPoints.Add(bezeirPoint);
        }
    }

    public void ThreeOrderScale()
    {

    }
}
