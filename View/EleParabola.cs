/*
 * Pooled element that flies from a board cell toward targetV3 along a sampled cubic Bézier path,
 * growing and shrinking as it goes. StartRun sets up the child GOCmpEle, places the element at the
 * cell's world position, and precomputes mPoints and mScale. targetV3 must already be set, because
 * moveV3 and both curves are derived from it. Update then jumps to the next sample each time Timer
 * exceeds Time1, and returns the element to the pool once it is within 0.001 of targetV3. Reclaim
 * moves the object far away instead of deactivating it.
 */
using ElnoNia;
using CyroZa;
using UnityEngine;
using UnityEngine.UI;
using IntMath;
using View;
using System;
using System.Collections.Generic;
using VectorI2 = UnityEngine.Vector2Int;

public class EleParabola : MonoBehaviour, System.IDisposable, IObjInPoolEx
{
    string mPrefabPath = string.Empty;

    /// <summary>
    /// Current sample index. InitPreUse sets it to 1, and StartRun does not reset it.
    /// </summary>
    int mIndex = 0;

    ObjPoolEx<EleParabola> mPool;
    public bool mRunning = false;

    public List<Vector3> mPoints = new List<Vector3>();
    public List<Vector3> mScale = new List<Vector3>();

    /// <summary>
    /// Number of samples in each curve. DotCount02 is set to half of this, so the curve parameter i
    /// / DotCount02 reaches 1 at the middle sample.
    /// </summary>
    public int DotCount01 = 60;
    public float DotCount02;

    /// <summary>
    /// Scale multipliers for the two inner control points of the scale curve.
    /// </summary>
    private float Scale_time01 = 1.5f;
    private float Scale_time02 = 2.3f;

    /// <summary>
    /// Time accumulated since the last step. A new sample is taken once Timer exceeds Time1. With
    /// Time1 at 0, the element advances one sample every frame.
    /// </summary>
    public float Timer;
    public float Time1;
    /// <summary>
    /// Used as the Lerp factor between consecutive samples. At 1.0 each step lands exactly on the
    /// next sample.
    /// </summary>
    public float MoveSpeed = 1.0f;

    //飞到的目标点
    public UnityEngine.Vector3 targetV3;
    /// <summary>
    /// Start position minus target, computed in StartRun. Scaled copies of it serve as the path's
    /// inner control points.
    /// </summary>
    public UnityEngine.Vector3 moveV3;

    public GameObject t1;

    #region IObjInPool
    public void Dispose()
    {}

    public string GetUniqueKey() { return mPrefabPath; }

    public void InitPreUse(string prefab_path, object pool)
    {
        mPrefabPath = prefab_path;
        mPool = pool as ObjPoolEx<EleParabola>;
        mIndex = 1;
    }

    public void PreReclaim()
    {
        StopRun();
    }
    #endregion

    #region Pool implement


    /// <summary>
    /// Loaded from a fixed prefab path with no parent. Any exception is logged and null is
    /// returned.
    /// </summary>
    static public EleParabola Pool_Create(ObjPoolEx<EleParabola> pool, string prefab_path)
    {
        try
        {
            var ins = GameObjectUtil.CreateGO(null, "Prefab/XXLGame/EleParabola", Vector3.up).GetComponent<EleParabola>();
            return ins;
        }
        catch (Exception)
        {
            LogHelper.ErrorFormat("Exp3990223 Create ele failed ! ");
        }
        return null;
    }

    static public void Pool_PreReuse(ObjPoolEx<EleParabola> pool, string prefab_path, EleParabola cmp)
    {
        cmp.gameObject.name = "EleParabola";
    }

    static public void Pool_Reclaim(ObjPoolEx<EleParabola> pool, EleParabola cmp)
    {
        // Reclaimed elements stay active but are parked at a far-away position instead of being
        // hidden.
        cmp.gameObject.transform.localPosition = MathConst.FarAwayPosForPool;
        cmp.gameObject.name = "_EleParabola";
    }

    static public void Pool_FinalDestroy(ObjPoolEx<EleParabola> pool, EleParabola cmp)
    {
        GameObject.Destroy(cmp.transform.gameObject);
    }

    #endregion

    public void StartRun(EEleCfgId et, VectorI2 mgrid, int sum, int target_sum, CmpGameBoardAirBattle gb)
    {
        EleCfgData cfg = ElnoNia.EleCfg.GetCfgData(et);
        GOCmpEle ele = base.GetComponentInChildren<GOCmpEle>();
        // The child GOCmpEle displays the element type et using the prefab from its config.
        ele.InitGocEle(cfg.Prefab, mgrid, et, 1.0f, null);

        // The board's map converts the grid cell into the world position where the flight starts.
        Vector3 pos = MathUtil2D.ToVector3(gb.sceneBase.Map.Grid2World(mgrid, 0));
        base.transform.position = pos;
        mRunning = true;
        moveV3 = base.transform.position - targetV3;
        // 60 / 2 is integer division, so DotCount02 is 30.
        DotCount02 = DotCount01 / 2;
        // Both curves read transform.position and localScale, so they must be built after the
        // position is set.
        ThreeOrderMov();
        ThreeOrderScale();
    }

    public void StopRun()
    {
        mRunning = false;
    }

    void Start()
    {
    }
    void Update()
    {
        if (false == this.mRunning)
            return ;

        // Arrival check. Scale goes back to 1 and the element returns to its pool.
        if(Vector3.Distance(base.transform.position ,targetV3) <= 0.001f)
        {
            base.transform.localScale = new UnityEngine.Vector3(1.0f, 1.0f, 1.0f);
            mPool.Destroy(this);
            return;
        }

        Timer += Time.deltaTime;

        // Advances one sample per step. Because samples 30 to 59 all equal targetV3, the step with
        // mIndex 29 lands exactly on the target, and the next frame's distance check returns the
        // element to the pool.
        if (Timer > Time1)
        {
            mIndex++;
            // Wraps before mIndex + 1 could go past the last sample. With 60 samples, mIndex never
            // exceeds 58.
            if (mIndex >= (mPoints.Count-1))
            {
                mIndex = 0;
            }
            Timer = 0;

            base.transform.position = Vector3.Lerp(mPoints[mIndex], mPoints[mIndex + 1], MoveSpeed);
            base.transform.localScale = Vector3.Lerp(mScale[mIndex], mScale[mIndex + 1], MoveSpeed);
        }
    }

    //比塞尔曲线 移动坐标
    public void ThreeOrderMov()
    {
        //设置控制点P2的坐标 调整这个 可以达到不同的效果(抛物线，弧线，波浪)
        mPoints = new List<Vector3>();
        for (int i = 0; i < DotCount01; i++)
        {
            // Cubic Bézier by repeated Lerp over four control points: the start, moveV3 * 0.4,
            // moveV3 * 0.1, and targetV3. Vector3.Lerp clamps t to 1, so for i from 30 to 59 every
            // sample is the end point.
            Vector3 pos1 = Vector3.Lerp(base.transform.position,moveV3 * 0.4f, i / DotCount02);
            Vector3 pos2 = Vector3.Lerp( moveV3 * 0.4f ,moveV3 * 0.1f, i / DotCount02);
            Vector3 pos3 = Vector3.Lerp(moveV3 * 0.1f, targetV3, i / DotCount02);

            Vector3 pos4 = Vector3.Lerp(pos1, pos2, i / DotCount02);
            Vector3 pos5 = Vector3.Lerp(pos2, pos3, i / DotCount02);

            Vector3 point = Vector3.Lerp(pos4, pos5, i / DotCount02);

            mPoints.Add(point);
        }
    }

    //比塞尔曲线 变大缩小
    public void ThreeOrderScale()
    {
        mScale = new List<Vector3>();
        for (int i = 0; i < DotCount01; i++)
        {
            // The scale curve's control points are s, 1.5s, 2.3s and s, where s is the current
            // localScale. At i = 15 (t = 0.5), Lerps give 1.25s, 1.9s and 1.65s, then 1.575s and
            // 1.775s, and finally 1.675s.
            Vector3 pos1 = Vector3.Lerp(base.transform.localScale, base.transform.localScale*Scale_time01, i / DotCount02);
            Vector3 pos2 = Vector3.Lerp(base.transform.localScale*Scale_time01, base.transform.localScale*Scale_time02, i / DotCount02);
            Vector3 pos3 = Vector3.Lerp(base.transform.localScale*Scale_time02, base.transform.localScale, i / DotCount02);

            Vector3 pos4 = Vector3.Lerp(pos1, pos2, i / DotCount02);
            Vector3 pos5 = Vector3.Lerp(pos2, pos3, i / DotCount02);

            Vector3 point = Vector3.Lerp(pos4, pos5, i / DotCount02);

            mScale.Add(point);
        }
    }
}
