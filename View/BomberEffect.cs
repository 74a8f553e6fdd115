/*
 * Pooled one-shot effect with an animator. It is created from a fixed prefab path regardless of
 * the prefab_path argument, activated with its animator enabled on reuse, and deactivated on
 * reclaim. StartRun plays its sound and moves it to a logic position when gold is non-zero, then
 * refreshes the battle panel's player info. While mUpdateRunning is set, Update hands the object
 * back to its pool once the animator's layer-0 state reaches normalized time 1. Pool_PreReuse sets
 * that flag, and StopRun and Pool_Reclaim clear it.
 */
using ElnoNia;
using CyroZa;
using UnityEngine;
using IntMath;
using View;
using System;
using JALNEDOR;

public class BomberEffect : MonoBehaviour, System.IDisposable, IObjInPoolEx
{
    string mPrefabPath = string.Empty;

    public Animator manimator;
    int mIndex = 0;

    ObjPoolEx<BomberEffect> mPool;
    public bool mUpdateRunning = false;

    #region IObjInPool
    public void Dispose()
    {}

    public string GetUniqueKey() { return mPrefabPath; }

    /// <summary>
    /// Stores the key and the owning pool so Update can later return the object through
    /// mPool.Destroy. The "as" cast yields null for any other pool type.
    /// </summary>
    public void InitPreUse(string prefab_path, object pool)
    {
        mPrefabPath = prefab_path;
        mPool = pool as ObjPoolEx<BomberEffect>;
        mIndex = 1;
    }

    public void PreReclaim()
    {
        StopRun();
    }
    #endregion

    #region Pool implement


    /// <summary>
    /// Instances are parented under the launcher's mUIAnimEle. Any exception during creation is
    /// logged and turned into a null result.
    /// </summary>
    static public BomberEffect Pool_Create(ObjPoolEx<BomberEffect> pool, string prefab_path)
    {
        try
        {
            var ins = GameObjectUtil.CreateGO(View.Launcher.Inst.mUIAnimEle, "Prefab/Effect/effect_FighterOfWarhead", Vector3.up).GetComponent<BomberEffect>();
            return ins;
        }
        catch (Exception)
        {
            LogHelper.ErrorFormat("Exp3990223 Create ele failed ! ");
        }
        return null;
    }

    static public void Pool_PreReuse(ObjPoolEx<BomberEffect> pool, string prefab_path, BomberEffect cmp)
    {
        UtilTools.SetActiveSafe(cmp.transform.gameObject, true);
        // Re-enables the animator that Pool_Reclaim turned off, so the effect's animation can play
        // again.
        cmp.manimator.enabled = true;
        cmp.mUpdateRunning = true;
    }

    static public void Pool_Reclaim(ObjPoolEx<BomberEffect> pool, BomberEffect cmp)
    {
        UtilTools.SetActiveSafe(cmp.transform.gameObject, false);
        cmp.manimator.enabled = false;
        cmp.mUpdateRunning = false;
    }

    static public void Pool_FinalDestroy(ObjPoolEx<BomberEffect> pool, BomberEffect cmp)
    {
        GameObject.Destroy(cmp.transform.gameObject);
    }

    #endregion

    /// <summary>
    /// Returns without doing anything when no BattlePanel exists. With gold 0, only the panel
    /// refresh runs.
    /// </summary>
    public void StartRun(long gold, DVector3 dp)
    {
        BattlePanel panel = SingletonView<UIMgr>.Instance.Get<BattlePanel>() as BattlePanel;
        if (null == panel)
            return;
        if (0 !=  gold)
        {

            //play sound
            var source = transform.GetComponent<AudioSource>();
            // Sound is skipped when there is no AudioSource or the client has sound turned off.
            // The clip name is logged only when the debug sound-log flag is on.
            if (null != source && !Singleton<ClientEnv>.Instance.IsSoundClose())
            {
                if (LogicSingleton<DebugConfig>.Inst.SoundLog)
                {
                    LogHelper.InfoFormat("Pre play sound of ele particle : clip '{0}'.", source.clip.name);
                }
                source.Play();
            }


            //按照DPos设置位置
            Vector3 pos = MathUtil2D.ToVector3(dp);
            transform.position = pos;

            
        }
        panel.LoadPlayerInfo();
    }

    public void StopRun()
    {
        mUpdateRunning = false;
    }

    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        if (false == this.mUpdateRunning)
            return ;
        // normalizedTime reaches 1 at the end of one play of the current state, so the effect
        // lives for exactly one pass of its animation.
        if (1.0f <= manimator.GetCurrentAnimatorStateInfo(0).normalizedTime)
        {
            mPool.Destroy(this);
            return;
        }
    }

    //播完动画的回调函数
    void SetGoldObj()
    {
        // Only deactivates the object. Because Unity does not call Update on inactive objects, the
        // return-to-pool check also stops.
        UtilTools.SetActiveSafe(transform.gameObject,false);
    }
}
