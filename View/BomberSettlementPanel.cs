/*
 * Pooled animated label that shows a gold amount. The pool creates it from a fixed bomber-effect
 * prefab, shows it with its animator running on reuse, and hides it with the animator stopped on
 * reclaim. StartRun plays the attached sound and writes the formatted gold into mText when gold is
 * non-zero, then refreshes the battle panel's player info. It does not change the object's
 * position. While mUpdateRunning is true, Update returns the object to its pool once the layer-0
 * animation completes one pass.
 */
using ElnoNia;
using CyroZa;
using UnityEngine;
using UnityEngine.UI;
using IntMath;
using View;
using System;
using JALNEDOR;

public class BomberSettlementPanel : MonoBehaviour, System.IDisposable, IObjInPoolEx
{
    string mPrefabPath = string.Empty;

    public Animator manimator;
    public Text mText;
    int mIndex = 0;

    ObjPoolEx<BomberSettlementPanel> mPool;
    public bool mUpdateRunning = false;

    #region IObjInPool
    public void Dispose()
    {}

    public string GetUniqueKey() { return mPrefabPath; }

    /// <summary>
    /// The pool calls this to pass in its key and itself. mPool must be set before Update can
    /// return the object.
    /// </summary>
    public void InitPreUse(string prefab_path, object pool)
    {
        mPrefabPath = prefab_path;
        mPool = pool as ObjPoolEx<BomberSettlementPanel>;
        mIndex = 1;
    }

    public void PreReclaim()
    {
        StopRun();
    }
    #endregion

    #region Pool implement


    /// <summary>
    /// Any exception while instantiating or fetching the component is logged, and null is returned
    /// to the pool.
    /// </summary>
    static public BomberSettlementPanel Pool_Create(ObjPoolEx<BomberSettlementPanel> pool, string prefab_path)
    {
        try
        {
            var ins = GameObjectUtil.CreateGO(View.Launcher.Inst.mUIAnimEle, "Prefab/Effect/effect_bomberEffect", Vector3.up).GetComponent<BomberSettlementPanel>();
            return ins;
        }
        catch (Exception)
        {
            LogHelper.ErrorFormat("Exp3990223 Create ele failed ! ");
        }
        return null;
    }

    static public void Pool_PreReuse(ObjPoolEx<BomberSettlementPanel> pool, string prefab_path, BomberSettlementPanel cmp)
    {
        // Reactivates the object and sets mUpdateRunning, so the completion check in Update starts
        // as soon as the object is reused.
        UtilTools.SetActiveSafe(cmp.transform.gameObject, true);
        cmp.manimator.enabled = true;
        cmp.mUpdateRunning = true;
    }

    static public void Pool_Reclaim(ObjPoolEx<BomberSettlementPanel> pool, BomberSettlementPanel cmp)
    {
        // The reverse of Pool_PreReuse: the object is hidden and its animator and completion check
        // are stopped.
        UtilTools.SetActiveSafe(cmp.transform.gameObject, false);
        cmp.manimator.enabled = false;
        cmp.mUpdateRunning = false;
    }

    static public void Pool_FinalDestroy(ObjPoolEx<BomberSettlementPanel> pool, BomberSettlementPanel cmp)
    {
        GameObject.Destroy(cmp.transform.gameObject);
    }

    #endregion

    /// <summary>
    /// Exits early when no BattlePanel is open, and then the player info is not refreshed. Gold 0
    /// skips the sound and text but still refreshes the panel.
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
            // Plays only when an AudioSource exists and sound is not switched off in ClientEnv.
            if (null != source && !Singleton<ClientEnv>.Instance.IsSoundClose())
            {
                if (LogicSingleton<DebugConfig>.Inst.SoundLog)
                {
                    LogHelper.InfoFormat("Pre play sound of ele particle : clip '{0}'.", source.clip.name);
                }
                source.Play();
            }

            // GetComponent returns this same component, so self is this instance.
            BomberSettlementPanel self = transform.GetComponent<BomberSettlementPanel>();
            // The displayed text comes from UtilTools.SetGoldFormat. The label keeps its old text
            // when gold is 0.
            self.mText.text = UtilTools.SetGoldFormat(gold);

        }
        panel.LoadPlayerInfo();
    }

    public void StopRun()
    {
        mUpdateRunning = false;
    }

    // Update is called once per frame
    void Update()
    {
        if (false == this.mUpdateRunning)
            return ;
        // Once normalizedTime is at least 1, the state has played through once, and the object
        // goes back to the pool that created it.
        if (1.0f <= manimator.GetCurrentAnimatorStateInfo(0).normalizedTime)
        {
            mPool.Destroy(this);
            return;
        }
    }

    //播完动画的回调函数
    void SetGoldObj()
    {
        // Deactivation alone also halts Update, because Unity does not update inactive objects,
        // but the object is not returned to its pool here.
        UtilTools.SetActiveSafe(transform.gameObject,false);
    }
}
