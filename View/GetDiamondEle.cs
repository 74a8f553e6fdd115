/*
 * Pooled coupon-reward effect with the same pool lifecycle as the gold word effect. It is created
 * from a fixed prefab, has its animator enabled on reuse, and is returned through mPool.Destroy
 * from Update once the animator's layer 0 state has played through. StartRun, called after reuse,
 * acts only while the battle panel exists. For a nonzero coupon it plays the attached sound unless
 * sound is turned off, writes the amount, and then refreshes the panel's player info.
 */
using CyroZa;
using ElnoNia;
using System;
using UnityEngine;
using UnityEngine.UI;
using View;
using JALNEDOR;

public class GetDiamondEle : MonoBehaviour, IDisposable, IObjInPoolEx
{
    private string mPrefabPath = string.Empty;

    public Animator manimator;

    public Text mText;

    private int mIndex;

    public bool mUpdateRunning;

    private ObjPoolEx<GetDiamondEle> mPool;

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
        // Stored so that Update can hand this instance back to the pool that issued it.
        mPool = (pool as ObjPoolEx<GetDiamondEle>);
        mIndex = 1;
    }

    public void PreReclaim()
    {
        StopRun();
    }

    public static GetDiamondEle Pool_Create(ObjPoolEx<GetDiamondEle> pool, string prefab_path)
    {
        try
        {

            GameObject go = GameObjectUtil.CreateGO(
                  Launcher.Inst.mUIAnimEle
                , "Prefab/Effect/effect_coupon"
                , Vector3.up
                , true);
            GetDiamondEle value = go.GetComponent<GetDiamondEle>();
            return value;
        }
        catch (Exception)
        {
            LogHelper.ErrorFormat("Exp3990223 Create ele failed ! ");
        }
        return null;
    }

    public static void Pool_PreReuse(ObjPoolEx<GetDiamondEle> pool, string prefab_path, GetDiamondEle cmp)
    {
        cmp.gameObject.name = "GetDiamondEle";
        UtilTools.SetActiveSafe(cmp.transform.gameObject, true);
        // Only the single assigned animator is toggled here, not every animator under the object
        // as the gold word effect does.
        cmp.manimator.enabled = true;
        cmp.mUpdateRunning = true;
    }

    public static void Pool_Reclaim(ObjPoolEx<GetDiamondEle> pool, GetDiamondEle cmp)
    {
        cmp.gameObject.name = "_GetDiamondEle";
        UtilTools.SetActiveSafe(cmp.transform.gameObject, false);
        cmp.manimator.enabled = false;
        cmp.mUpdateRunning = false;
    }

    public static void Pool_FinalDestroy(ObjPoolEx<GetDiamondEle> pool, GetDiamondEle cmp)
    {
        GameObject.Destroy(cmp.transform.gameObject);
    }

    public void StartRun(long coupon)
    {
        UIMgr mgr = SingletonView<UIMgr>.Instance;
        BattlePanel panel = mgr.Get<BattlePanel>() as BattlePanel;
        if ( null == panel)
        {
            return;
        }

        // A zero coupon skips both the sound and the text update, so the label keeps whatever
        // value it showed on its previous use.
        if (coupon != 0)
        {
            AudioSource audio_source = transform.GetComponent<AudioSource>();
            // The sound plays only when an AudioSource is attached and the client sound setting is
            // not closed. The clip name is logged first when the debug sound-log flag is on.
            if (null != audio_source
                && false == Singleton<ClientEnv>.Instance.IsSoundClose())
            {
                if (LogicSingleton<ElnoNia.DebugConfig>.Inst.SoundLog)
                {
                    LogHelper.InfoFormat(
                          "Pre play sound of ele particle : clip '{0}'."
                        , audio_source.clip.name);
                }
                audio_source.Play();
            }

            GetDiamondEle cmp = transform.GetComponent<GetDiamondEle>();
            cmp.mText.text = coupon.ToString();
        }

        // The panel refresh runs for every coupon value, including zero.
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

        // Same end check as the gold word effect: once normalizedTime on layer 0 reaches 1.0, the
        // instance is handed back and this frame's update ends.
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
