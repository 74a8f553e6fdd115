/*
 * View side of a grid element that is recycled through ObjPoolEx. InitGocEle sets its grid, type,
 * sprite and scale on the "Display" child. InitPreUse and InitPreReuseImp re-cache the renderers
 * and animator when the pool hands the object out. Dispose resets the name, position, scale and
 * sprites and triggers the Default animation before the object is pooled again. The object name
 * encodes gizmo or element, instance id and grid; a leading underscore marks an object sitting in
 * the pool.
 */
namespace View
{
    using UnityEngine;
    using JALNEDOR;
    using ElnoNia;
    using CyroZa;
    using VectorI2 = UnityEngine.Vector2Int;

    public class GOCmpEle : MonoBehaviour, System.IDisposable, IObjInPoolEx
    {
        public int mEleInstId = 0; //方块实例ID

        /// <summary>
        /// Indexed by the EEleCfgId value. The Get methods check the range before reading.
        /// </summary>
        public Sprite[] mEleSprites = new Sprite[(int)EEleCfgId.Count];
        public Sprite[] mEleGizmoSprites = new Sprite[(int)EEleCfgId.Count];

        public EEleCfgId mEleType;

        private Transform mDisplay;
        public bool mIsGizmo = false;
        /// <summary>
        /// Holds INVALID_GRID until InitGocEle or HandleEleChangeGrid assigns a grid.
        /// </summary>
        public VectorI2 mGrid = MathConst.INVALID_GRID;

        /// <summary>
        /// Snaps the object to the world position of the grid cell, converted from the map's
        /// fixed-point coordinates.
        /// </summary>
        public void CorrectEleGOPos(TileMap map, VectorI2 grid)
        {
            Vector3 correct_pos = MathUtil2D.ToVector3(map.Grid2World(grid));
            transform.localPosition = correct_pos;
        }

        private string mPrefabPath = string.Empty;
        private ObjPoolEx<GOCmpEle> mPoolRef;
        public ObjPoolEx<GOCmpEle> pool { get { return mPoolRef; } }

        //Attention 图片不会释放
        private Sprite[] mLightSpritesRef;
        private UnitLog mUnitLog = null;
        /// <summary>
        /// Shared fallback that unitLog returns when no log was given, so callers do not need a
        /// null check.
        /// </summary>
        private static DummyUnitLog sDummyUnitLog = new DummyUnitLog();

        SpriteRenderer mSR;
        SpriteRenderer mLightSR;
        Animator mAnimator;
        public Animator displayAnimator { get { return mAnimator; } }

        public UnitLog unitLog
        {
            get
            {
                if (null != mUnitLog)
                {
                    return mUnitLog;
                }
                return sDummyUnitLog;
            }
        }

        public void Dispose()
        {
            mPrefabPath = string.Empty;
            mPoolRef = null;
            gameObject.name = MakeEleName(false);
            // Parked far away while pooled, so the object stays out of view.
            gameObject.transform.localPosition = MathConst.FarAwayPosForPool;

            // Sends the Default trigger so that a reused object starts from its base animation.
            PlayAnim_Default();

            Transform disa_tsf = transform.Find("Display");
            if (null != disa_tsf)
            {
                disa_tsf.localScale = Vector3.one;
                if (null != mSR)
                {
                    mSR.sprite = null;
                }
            }

            if (null != mLightSR)
            {
                mLightSR.sprite = null;
            }
        }

        /// <summary>
        /// The pool groups objects by prefab path. After Dispose this returns an empty string.
        /// </summary>
        public string GetUniqueKey()
        {
            return mPrefabPath;
        }

        public void InitPreUse(string prefab_path, object pool)
        {
            mPrefabPath = prefab_path;
            mPoolRef = pool as ObjPoolEx<GOCmpEle>;
            InitPreReuseImp();
        }

        public void PreReclaim()
        {

        }

        void Awake()
        {

        }

        void OnEnable()
        {

        }

        void OnDisable()
        {

        }

        // Use this for initialization
        void Start()
        {

        }

        /// <summary>
        /// Re-caches the sprite renderer, the light renderer under Display/Light and the animator.
        /// This is the only place mLightSR is assigned.
        /// </summary>
        public void InitPreReuseImp()
        {
            gameObject.name = MakeEleName(true);
            Transform disa_tsf = transform.Find("Display");
            if (null != disa_tsf)
            {
                mSR = disa_tsf.GetComponent<SpriteRenderer>();
                Transform light_tsf = disa_tsf.Find("Light");
                if (null != light_tsf)
                {
                    mLightSR = light_tsf.GetComponent<SpriteRenderer>();
                }
                mAnimator = disa_tsf.GetComponent<Animator>();
            }
        }

        public bool visible
        {
            // mDisplay is set only in InitGocEle, so visible and SetVisible depend on that call.
            get { return mDisplay.gameObject.activeSelf; }
        }

        public void SetVisible(bool v)
        {
            mDisplay.gameObject.SetActive(v);
        }

        /// <summary>
        /// Joins the prefix, then "Gizmo_" or "Ele_", then the instance id, an underscore and the
        /// grid. With in_front false the name gets a leading underscore, as used in Dispose.
        /// </summary>
        public string MakeEleName(bool in_front, string prefix = "")
        {
            string center_str = string.Empty;
            if (mIsGizmo)
            {
                center_str = "Gizmo_";
            }
            else
            {
                center_str = "Ele_";
            }
            if (in_front)
            {
                return UtilTools.StringBuilder(prefix, center_str, mEleInstId, "_", mGrid);
            }

            return UtilTools.StringBuilder("_", prefix, center_str, mEleInstId, "_", mGrid);
        }

        public void RefreshName()
        {
            gameObject.name = MakeEleName(true);
        }

        public void HandleEleChangeGrid(VectorI2 g)
        {
            mGrid = g;
            gameObject.name = MakeEleName(true);
        }

        /// <summary>
        /// Returns 0 on success and 46602 when Display has no Animator. If Display is missing, only
        /// the fields are set and 0 is still returned.
        /// </summary>
        public int InitGocEle(string prefab_path, VectorI2 grid, EEleCfgId et, float scale, Sprite[] light_sprites, bool is_gizmo = false, UnitLog unit_log = null)
        {
            mDisplay = gameObject.transform.Find("Display");
            mIsGizmo = is_gizmo;
            mPrefabPath = prefab_path;
            mLightSpritesRef = light_sprites;
            mUnitLog = unit_log;
            mGrid = grid;
            mEleType = et;

            Transform disa_tsf = transform.Find("Display");
            if (null != disa_tsf)
            {
                mSR = disa_tsf.GetComponent<SpriteRenderer>();
                mAnimator = disa_tsf.GetComponent<Animator>();
                if (null == mAnimator)
                {
                    // Returning early here leaves the sprite and scale unchanged, although the
                    // fields above are already assigned.
                    return 46602;
                }

                if (null != mSR)
                {
                    Sprite sp = null;
                    if (false == is_gizmo)
                    {
                        sp = GetEleSprite(et);
                        gameObject.name = MakeEleName(true);
                    }
                    else
                    {
                        sp = GetEleGizmoSprite(et);
                        // Gizmo names use only the grid, not the MakeEleName format.
                        gameObject.name = UtilTools.StringBuilder("EleGizmo_", grid);
                    }
                    if (null != sp)
                    {
                        mSR.sprite = sp;
                    }
                }

                // mLightSR comes from InitPreReuseImp, so a light sprite is set only if that ran
                // earlier.
                if (null != mLightSR && false == is_gizmo)
                {
                    mLightSR.sprite = GetLightGizmo(et);
                }

                disa_tsf.localScale = new Vector3(scale, scale, scale);
            }
            return 0;
        }

        public Sprite GetEleSprite(EEleCfgId et)
        {
            int index = (int)et;
            // Only values strictly between InvalidId and Count are valid. Other values give null,
            // and InitGocEle then keeps the previous sprite.
            if (index > (int)EEleCfgId.InvalidId && index < (int)EEleCfgId.Count)
            {
                return mEleSprites[index];
            }
            return null;
        }
        
        public Sprite GetEleGizmoSprite(EEleCfgId et)
        {
            int index = (int)et;
            if (index > (int)EEleCfgId.InvalidId && index < (int)EEleCfgId.Count)
            {
                return mEleGizmoSprites[index];
            }
            return null;
        }
        
        public Sprite GetLightGizmo(EEleCfgId et)
        {
            if(null == mLightSpritesRef)
            {
                return null;
            }
            int index = (int)et;
            if(index > (int)EEleCfgId.InvalidId && index < (int)EEleCfgId.Count)
            {
                return mLightSpritesRef[index];
            }
            return null;
        }
        
        public int InitGizmo(VectorI2 grid, EEleCfgId et, float scale, Sprite[] light_sprites)
        {
            // Gizmos use a fixed prefab path and no unit log.
            return InitGocEle(UtilTools.StringBuilder("Prefab/", "XXLGame/Ele"), grid, et, scale, light_sprites, true);
        }

        public void PlayAnim_Default()
        {
            PlayAnimImp("Default");
        }

        public void PlayAnim_HuanChong()
        {
            PlayAnimImp("HuanChong");
        }

        public void PlayAnim_Propose()
        {
            PlayAnimImp("TiShi");
        }

        public void PlayAnim_Prop_Default()
        {
            PlayAnimImp("Prop_Default");
        }

        public void PlayAnimImp(string trigger)
        {
            if (null != mAnimator)
            {
                mAnimator.SetTrigger(trigger);
            }
        }
    }
}
