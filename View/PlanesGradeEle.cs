/*
 * A pooled level badge that writes "LV." plus a level into its second child's Text and returns
 * itself to its pool Time2 seconds after StartRunFlight. The static Pool_* methods take the pool
 * and an instance and create, show, hide or destroy its GameObject. InitPreUse keeps the pool
 * reference that Update uses to hand the badge back.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using IntMath;
using CyroZa;
using ElnoNia;
using PWClientLogic;
using View;

public class PlanesGradeEle : MonoBehaviour, IDisposable, CyroZa.IObjInPoolEx
{
    public static PlanesGradeEle m_Instance = null;
    //*********** 移动数据测试  ************
    public float Time2 = 0.8f;

    public float Timer2 = 0;
    private int mIndex;
    public bool mUpdateRunning = false;

    string mPrefabPath = string.Empty;
    private ObjPoolEx<PlanesGradeEle> mPool = null;
    int mgoldmoveCount;

    public long mUpdateCount = 0;

    public static PlanesGradeEle Instance
    {
        get
        {

            if (null == m_Instance)
            {
                m_Instance = new PlanesGradeEle();
            }

            return m_Instance;
        }
    }

    public void Dispose()
    {
    }

    public string GetUniqueKey() { return mPrefabPath; }

    public void InitPreUse(string prefab_path, object pool)
    {
        mPrefabPath = prefab_path;
        mPool = pool as ObjPoolEx<PlanesGradeEle>;
        mIndex = 1;
    }

    public void PreReclaim()
    {
        StopRun();
    }



    /// <summary>
    /// Creates the fixed Fighter_Lv prefab under the launcher's UI animation root, whatever
    /// prefab_path says. If creation throws, it logs and returns null.
    /// </summary>
    public static PlanesGradeEle Pool_Create(ObjPoolEx<PlanesGradeEle> pool, string prefab_path)
    {
        try
        {
            GameObject go = GameObjectUtil.CreateGO(View.Launcher.Inst.mUIAnimEle.transform, "Prefab/Effect/Fighter_Lv",
                Vector3.up, true);

            PlanesGradeEle ff = go.GetComponent<PlanesGradeEle>();
            return ff;
        }

        catch (Exception ex)
        {
            LogHelper.ErrorFormat("Exp3990223 Create ele failed ! ");
        }

        return null;
    }

    public static void Pool_PreReuse(ObjPoolEx<PlanesGradeEle> pool, string prefab_path, PlanesGradeEle cmp)
    {
        cmp.transform.gameObject.SetActive(true);
        //新建的对象可改名，但不要Destroy/new新的gameobject!!!
        cmp.gameObject.name = "PlanesGrade";
    }


    /// <summary>
    /// Renames with a leading underscore and hides the object while it waits in the pool.
    /// </summary>
    public static void Pool_Reclaim(ObjPoolEx<PlanesGradeEle> pool, PlanesGradeEle cmp)
    {
        cmp.gameObject.name = "_PlanesGrade";
        cmp.transform.gameObject.SetActive(false);
    }

    public static void Pool_FinalDestroy(ObjPoolEx<PlanesGradeEle> pool, PlanesGradeEle cmp)
    {
        Destroy(cmp.transform.gameObject);

    }

    public static void SetStareRun(long love, DVector3 dp)
    {
    }

    public void StartRunFlight(Vector3 dp, int level)
    {
        // The prefab needs at least two children, with a Text on the second; e.g. level 5 displays
        // "LV.5".
        Text GooodNumber = transform.GetChild(1).GetComponent<Text>();
        GooodNumber.text = "LV." + level;

        mUpdateRunning = true;

    }

    public void StopRun()
    {
        mUpdateRunning = false;
        // Clearing Timer2 gives a reused badge a full Time2 again.
        Timer2 = 0;
    }

    void Update()
    {
        if (!mUpdateRunning)
            return;

        mUpdateCount++;
        Timer2 += Time.deltaTime;

        // With the default Time2 of 0.8, the badge goes back to the pool about 0.8 s after
        // StartRunFlight.
        if (Timer2 > Time2)
        {
            mPool.Destroy(this);
        }
    }

    void SetGoldObj()
    {


        transform.gameObject.SetActive(false);
    }


}
