/*
 * A pooled gold-burst effect that starts at a world point and flies to the battle panel's
 * GoldMoveEnd object, then returns itself to its pool when it gets close. SetStareRun takes one or
 * two instances from a shared pool group and calls StartRunFlight on each. Update then advances
 * Timer2, tweens toward the target after Time2 seconds, and hands the object back through mPool.
 * The static Pool_* methods take the pool and an instance and create, reactivate, deactivate or
 * destroy its GameObject. InitPreUse keeps the pool reference that makes the self-return possible.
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

public class GoldStarParabola : MonoBehaviour, IDisposable, CyroZa.IObjInPoolEx
{
	public static GoldStarParabola m_Instance = null;
	//*********** 移动数据测试  ************
	public float Time2 = 0.8f;
	public GameObject targetV3;
   
	private float distanceToTarget = 0;
	public float Timer2 = 0;
	private int mIndex;
	public bool mUpdateRunning = false;
 
	private Animator[] mAnimArry = null;
	string mPrefabPath = string.Empty;
	private ObjPoolEx<GoldStarParabola> mPool = null;
	int mgoldmoveCount;
	private bool move = true;

	public long mUpdateCount = 0;

	/// <summary>
	/// Falls back to a scene search while m_Instance is unset; FindObjectOfType returns null if no
	/// such component exists.
	/// </summary>
	public static GoldStarParabola Instance
    {
        get
        {

            if (null == m_Instance)
            {
                m_Instance = (GoldStarParabola)FindObjectOfType(typeof(GoldStarParabola));
            }

            return m_Instance;
        }
    }


    void Awake()
    {

        // Caches the child Animators so Pool_PreReuse and Pool_Reclaim can switch them on and off
        // without searching again.
        mAnimArry = GetComponentsInChildren<Animator>();

    }

    public void Dispose()
    {
    }

    public string GetUniqueKey() { return mPrefabPath; }

    /// <summary>
    /// Keeps the owning pool so Update can return this object with mPool.Destroy.
    /// </summary>
    public void InitPreUse(string prefab_path, object pool)
    {
        mPrefabPath = prefab_path;
        mPool = pool as ObjPoolEx<GoldStarParabola>;
        mIndex = 1;
    }

    public void PreReclaim()
    {
        StopRun();
    }



    /// <summary>
    /// Creates the explode-gold prefab under the launcher's UI animation root, whatever prefab_path
    /// says. If creation throws, it logs and returns null.
    /// </summary>
    public static GoldStarParabola Pool_Create(ObjPoolEx<GoldStarParabola> pool, string prefab_path)
    {
        try
        {
            GameObject go = GameObjectUtil.CreateGO(View.Launcher.Inst.mUIAnimEle.transform, "Prefab/Effect/effect_explodeGlod",
                Vector3.up, true);

            GoldStarParabola ff = go.GetComponent<GoldStarParabola>();
            return ff;
        }

        catch (Exception ex)
        {
            LogHelper.ErrorFormat("Exp3990223 Create ele failed ! ");
        }

        return null;
    }

    public static void Pool_PreReuse(ObjPoolEx<GoldStarParabola> pool, string prefab_path, GoldStarParabola cmp)
    {
        //新建的对象可改名，但不要Destroy/new新的gameobject!!!
        cmp.gameObject.name = "GoldStarParabola";
        cmp.transform.gameObject.SetActive(true);

        if (cmp.mAnimArry != null && cmp.mAnimArry.Length > 0)
        {
            for (int i = 0; i < cmp.mAnimArry.Length; i++)
            {
                cmp.mAnimArry[i].enabled = true;
            }
        }
    }


    /// <summary>
    /// While pooled, the object is renamed with a leading underscore, hidden, and has its Animators
    /// disabled.
    /// </summary>
    public static void Pool_Reclaim(ObjPoolEx<GoldStarParabola> pool, GoldStarParabola cmp)
    {
        cmp.gameObject.name = "_GoldStarParabola";
        cmp.transform.gameObject.SetActive(false);

        if (cmp.mAnimArry != null && cmp.mAnimArry.Length > 0)
        {
            for (int i = 0; i < cmp.mAnimArry.Length; i++)
            {
                cmp.mAnimArry[i].enabled = false;
            }
        }
    }

    public static void Pool_FinalDestroy(ObjPoolEx<GoldStarParabola> pool, GoldStarParabola cmp)
    {
        Destroy(cmp.transform.gameObject);

    }

    public static void SetStareRun(long gold, DVector3 dp)
    {
        var betMultiple = LogicSingleton<ClientLogicCore>.Inst.GetLocalGameBoard().betMultiple;

        System.Random r1 = new System.Random();
        // Next's upper bound is exclusive, so ranok is 1 or 2 and at most two stars spawn.
        int ranok = r1.Next(1, 3);


        for (int i = 0; i < ranok; i++)
        {
            GoldStarParabola aa = SingletonView<View.GoldBlowingPoolSingleton>.Instance.goldStarParabolaPoolGroup.Create("Prefab/Effect/effect_explodeGlod");
            aa.StartRunFlight(dp,i);
        }

        
    }

    public void StartRunFlight(DVector3 dp,int ranDnumber)
    {
      

        var panel = SingletonView<UIMgr>.Instance.Get<BattlePanel>() as BattlePanel;
        // Nothing starts if no BattlePanel is available. Each star is offset 0.5 units in x by its
        // index, so a second star starts beside the first.
        if (null == panel) return;


        Vector3 vv = MathUtil2D.ToVector3(dp);
        transform.position = new Vector3(vv.x + ranDnumber * 0.5f, vv.y, vv.z);
 

        targetV3 = panel.GoldMoveEnd;
        mUpdateRunning = true;

    }

    public void StopRun()
    {
        mUpdateRunning = false;
        Timer2 = 0;
        // Kills any running move tween so a reclaimed object stops moving.
        transform.DOKill();
    }

    void Update()
    {
        if (!mUpdateRunning)
            return;

        mUpdateCount++;
        if (targetV3 != null)
        {
            Timer2 += Time.deltaTime;

            // Timer2 is reset only in StopRun, so after Time2 (0.8 s by default) this branch runs
            // on every later frame, issuing DOMove toward the target's current position each time.
            if (Timer2 > Time2)
            {
                SetGoldMoveObj();
             }

            // Vector2.Distance ignores z; within 0.1 units in x/y the star hands itself back to
            // the pool.
            if (Vector2.Distance(transform.position, targetV3.transform.position) <= 0.1f)
            {
                mPool.Destroy(this);
            }
           }
    }

    void SetGoldMoveObj()
    {
        // Each move lasts 1.2 s; on completion it kills the transform's tweens.
        transform.DOMove(targetV3.transform.position, 1.2f).OnComplete(delegate()
        {
            transform.DOKill();
        });
	}

	void SetGoldObj()
	{
	
         
		transform.gameObject.SetActive(false);
	}



}
