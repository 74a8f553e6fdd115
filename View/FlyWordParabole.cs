/*
 * Pooled floating gold-number effect for the battle UI. Pool_Create builds an instance, InitPreUse
 * stores the pool it belongs to, Pool_PreReuse activates it and starts its animation, and StartRun
 * fills in the amount, places it at a converted world position and refreshes the battle panel's
 * player info. While mUpdateRunning is set, Update polls the main animator each frame and hands
 * the object back through mPool.Destroy once layer 0 has played through. Pool_Reclaim and
 * PreReclaim clear that flag, so a parked instance stops polling.
 */
using System;
using CyroZa;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using View;

public class FlyWordParabole : MonoBehaviour, IDisposable, IObjInPoolEx
{
    private string mPrefabPath = string.Empty;

    public Animator manimator;

    public Text go_goldeleText;

    private int mIndex;

    public bool mUpdateRunning;

    /// <summary>
    /// Every Animator found under this object at Awake, toggled together on pool reuse and reclaim.
    /// GetComponentsInChildren with no arguments skips inactive children, so only animators active
    /// at Awake are listed.
    /// </summary>
    private Animator[] mAnimArry;

    private ObjPoolEx<FlyWordParabole> mPool;

    private void Awake()
    {
        mAnimArry = GetComponentsInChildren<Animator>();
    }

    public void Dispose()
    {
    }

    public string GetUniqueKey()
    {
        return mPrefabPath;
    }

    public void InitPreUse(string prefab_path, object pool)
    {
        mPrefabPath = prefab_path;
        // Kept so that Update can return this instance to the same pool when its animation
        // finishes.
        mPool = (pool as ObjPoolEx<FlyWordParabole>);
        mIndex = 1;
    }

    public void PreReclaim()
    {
        StopRun();
    }

    public static FlyWordParabole Pool_Create(ObjPoolEx<FlyWordParabole> pool, string prefab_path)
    {
        try
        {

            // Instantiates the fixed effect prefab path under the launcher's UI animation parent.
            GameObject go = GameObjectUtil.CreateGO(
                  Launcher.Inst.mUIAnimEle
                , "Prefab/Effect/effect_explodeFont"
                , Vector3.up
                , true);
            FlyWordParabole value = go.GetComponent<FlyWordParabole>();

            // Trigger is kept off on a fresh instance, so the animation waits until Pool_PreReuse
            // turns it on.
            value.manimator.SetBool("Trigger", false);
            return value;
        }
        catch (Exception)
        {
            // Any failure while creating or reading the prefab is logged, and the pool receives
            // null.
            LogHelper.ErrorFormat("Exp3990223 Create ele failed ! ");
        }
        return null;
    }

    public static void Pool_PreReuse(ObjPoolEx<FlyWordParabole> pool, string prefab_path, FlyWordParabole cmp)
    {
        cmp.gameObject.name = "FlyWordParabole";
        UtilTools.SetActiveSafe(cmp.transform.gameObject, true);
        if (cmp.mAnimArry != null && cmp.mAnimArry.Length > 0)
        {
            for (int i = 0; i < cmp.mAnimArry.Length; i++)
            {
                
                cmp.mAnimArry[i].enabled = true;
            }
        }

        // Trigger is set only after the animators are re-enabled, and mUpdateRunning lets Update
        // start watching for the end of the animation.
        cmp.manimator.SetBool("Trigger", true);
        cmp.mUpdateRunning = true;
    }

    public static void Pool_Reclaim(ObjPoolEx<FlyWordParabole> pool, FlyWordParabole cmp)
    {
        cmp.gameObject.name = "_FlyWordParabole";
        UtilTools.SetActiveSafe(cmp.transform.gameObject, false);
        if (cmp.mAnimArry != null && cmp.mAnimArry.Length > 0)
        {
            for (int i = 0; i < cmp.mAnimArry.Length; i++)
            {
              
                cmp.mAnimArry[i].enabled = false;
            }
        }
        cmp.mUpdateRunning = false;
    }

    public static void Pool_FinalDestroy(ObjPoolEx<FlyWordParabole> pool, FlyWordParabole cmp)
    {
        GameObject.Destroy(cmp.transform.gameObject);
    }

    /// <summary>
    /// Does nothing unless the battle panel is open. Otherwise it plays the attached particle
    /// component, shows gold as plain digits, and moves to dp after conversion by
    /// MathUtil2D.ToVector3.
    /// </summary>
    public void StartRun(long gold , IntMath.DVector3 dp)
    {
        UIMgr mgr = SingletonView<UIMgr>.Instance;
        BattlePanel panel = mgr.Get<BattlePanel>() as BattlePanel;
        if (null == panel)
        {
            return;
        }
        GOCmpEleParticle cmp = transform.GetComponent<GOCmpEleParticle>();
        cmp.Play();

        go_goldeleText.text = gold.ToString();
        Vector3 vector3 = MathUtil2D.ToVector3(dp);
        transform.position = vector3;
        panel.LoadPlayerInfo();
    }

    public void StopRun()
    {
        mUpdateRunning = false;
    }

    void Start()
    {

    }

    void Update()
    {
        if (!mUpdateRunning)
        {
            return;
        }

        // normalizedTime counts completed plays of the current layer 0 state: 1.0 is the end of
        // the first play, and 1.5 would be one and a half plays.
        if (manimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
        {
            mPool.Destroy(this);
            return;
        }

    }

    void SetGoldObj()
    {
        UtilTools.SetActiveSafe(transform.gameObject, false);
    }

}
