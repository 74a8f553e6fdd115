/*
 * Pooled gold-burst effect with a text label and an animator. Reuse activates it and names it
 * "EleCoronaEffect". Reclaim deactivates it and renames it "_EleCoronaEffect", so idle pooled
 * copies stand out in the hierarchy. StartRun plays the sound, shows the formatted gold and moves
 * the effect to the converted logic position when gold is non-zero, then refreshes the battle
 * panel's player info. While mUpdateRunning is set, Update returns the object to its pool after
 * one full pass of the layer-0 animation.
 */
using ElnoNia;
using CyroZa;
using UnityEngine;
using UnityEngine.UI;
using IntMath;
using View;
using System;
using JALNEDOR;

public class EleCoronaEffect : MonoBehaviour, System.IDisposable, IObjInPoolEx
{
    string mPrefabPath = string.Empty;

    public Animator manimator;
    public Text mText;
    int mIndex = 0;

    ObjPoolEx<EleCoronaEffect> mPool;
    public bool mUpdateRunning = false;

    #region IObjInPool
    public void Dispose()
    {}

    public string GetUniqueKey() { return mPrefabPath; }

    /// <summary>
    /// Keeps the pool reference that Update later uses to hand the object back. A pool of another
    /// type leaves mPool null.
    /// </summary>
    public void InitPreUse(string prefab_path, object pool)
    {
        mPrefabPath = prefab_path;
        mPool = pool as ObjPoolEx<EleCoronaEffect>;
        mIndex = 1;
    }

    public void PreReclaim()
    {
        StopRun();
    }
    #endregion

    #region Pool implement


    /// <summary>
    /// Always instantiates the effect_explodeGlod2 prefab under mUIAnimEle. A failure is logged and
    /// null is returned.
    /// </summary>
    static public EleCoronaEffect Pool_Create(ObjPoolEx<EleCoronaEffect> pool, string prefab_path)
    {
        try
        {
            var ins = GameObjectUtil.CreateGO(View.Launcher.Inst.mUIAnimEle, "Prefab/Effect/effect_explodeGlod2", Vector3.up).GetComponent<EleCoronaEffect>();
            return ins;
        }
        catch (Exception)
        {
            LogHelper.ErrorFormat("Exp3990223 Create ele failed ! ");
        }
        return null;
    }

    static public void Pool_PreReuse(ObjPoolEx<EleCoronaEffect> pool, string prefab_path, EleCoronaEffect cmp)
    {
        // The name is reset on every reuse because reclaim renames the object.
        cmp.gameObject.name = "EleCoronaEffect";
        UtilTools.SetActiveSafe(cmp.transform.gameObject, true);
        cmp.manimator.enabled = true;
        // Restarts the completion check in Update for this use.
        cmp.mUpdateRunning = true;

    }

    static public void Pool_Reclaim(ObjPoolEx<EleCoronaEffect> pool, EleCoronaEffect cmp)
    {
        // The leading underscore marks the object as idle in the pool. Deactivation also stops its
        // Update.
        cmp.gameObject.name = "_EleCoronaEffect";
        UtilTools.SetActiveSafe(cmp.transform.gameObject, false);
        cmp.manimator.enabled = false;
        cmp.mUpdateRunning = false;
        
    }

    static public void Pool_FinalDestroy(ObjPoolEx<EleCoronaEffect> pool, EleCoronaEffect cmp)
    {
        GameObject.Destroy(cmp.transform.gameObject);
    }

    #endregion

    public void StartRun(long gold, DVector3 dp)
    {
        // Nothing happens without an open BattlePanel, not even the sound or placement.
        BattlePanel panel = SingletonView<UIMgr>.Instance.Get<BattlePanel>() as BattlePanel;
        if (null == panel)
            return;
        if (0 !=  gold)
        {

            //play sound
            var source = transform.GetComponent<AudioSource>();
            // No sound plays if the object has no AudioSource or the client has sound muted.
            if (null != source && !Singleton<ClientEnv>.Instance.IsSoundClose())
            {
                if (LogicSingleton<DebugConfig>.Inst.SoundLog)
                {
                    LogHelper.InfoFormat("Pre play sound of ele particle : clip '{0}'.", source.clip.name);
                }
                source.Play();
            }

            EleCoronaEffect self = transform.GetComponent<EleCoronaEffect>();
            // self is this same component. The label shows gold as formatted by
            // UtilTools.SetGoldFormat.
            self.mText.text = UtilTools.SetGoldFormat(gold);

            //按照DPos设置位置
            Vector3 pos = MathUtil2D.ToVector3(dp);
            // The position is set only for non-zero gold. With gold 0 the effect stays where it
            // last was.
            transform.position = pos;
        }
        panel.LoadPlayerInfo();
    }

    public void StopRun()
    {
        mUpdateRunning = false;
    }

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        if (false == this.mUpdateRunning)
            return ;
        // Reaching normalized time 1 ends the effect and gives it back to the pool.
        if (1.0f <= manimator.GetCurrentAnimatorStateInfo(0).normalizedTime)
        {
            mPool.Destroy(this);
            return;
        }
    }

    //播完动画的回调函数
    void SetGoldObj()
    {
        // Hides the object without returning it to the pool. Because Unity stops calling Update on
        // inactive objects, the return check no longer runs.
        UtilTools.SetActiveSafe(transform.gameObject,false);
    }


}
