/*
 * Holds shared constants for the view layer, plus a MonoBehaviour that stores a set of values on a
 * GameObject. UIOrderInLayer, ViewConst and AnimConst hold only compile-time constants: order
 * values, min/max pairs, animator trigger names, resource and audio paths, and z offsets. Data
 * keeps ints, strings and a long behind plain properties, and OnClick hands its GameObject to
 * whatever handler has been assigned.
 */
using UnityEngine;
using Image = UnityEngine.UI.Image;
using UnityEngine.UI;

namespace View
{
    public class UIOrderInLayer
    {
        /// <summary>
        /// These are plain integer order values; the gap between FrontUnit 3 and HighLight 6 leaves
        /// 4 and 5 free.
        /// </summary>
        public const int Default = 0;
        public const int BgUnit = 1;
        public const int BgModel = 2;
        public const int FrontUnit = 3;
        public const int HighLight = 6;
    }

    /// <summary>
    /// Each Max/Min pair bounds a range with Min below Max; for example, planesGrade runs from 30
    /// to 60.
    /// </summary>
    public class ViewConst
    {
        public const int SrcCodeVer = 16;
        public const int planesGradeMax = 60;
        public const int planesGradeMin = 30;
        public const int FlyWordMax = 10;
        public const int FlyWordMin = 5;
        public const int goldGradMax = 10;
        public const int goldGradMin = 5;
        public const int coronalMax = 5;
        public const int coronalMin = 1;
        public const int jiangquanMax = 5;
        public const int jiangquanMin = 1;
    }

    public class AnimConst
    {
        /// <summary>
        /// Gives a 1920x1080 reference size, a 16:9 layout.
        /// </summary>
        public const float StdScreenWidth = 1920f;
        public const float StdScreenHeight = 1080f;

        /// <summary>
        /// Values do not always follow the constant names: TriggerOnClick is "TriggerOnClick", but
        /// TriggerHuanChong is "HuanChong" and Trigger_Hit is lowercase "hit". Match on the value,
        /// not the name.
        /// </summary>
        public const string TriggerPlay = "Play";
        public const string TriggerOnClick = "TriggerOnClick";
        public const string TriggerFocusChange = "TriggerFocusChange";
        public const string TriggerHuanChong = "HuanChong";
        public const string TriggerTiShi = "TiShi";
        public const string TriggerDefault = "Default";
        public const string Trigger_Prop_Default = "Prop_Default";
        public const string Trigger_Trigger = "Trigger";
        public const string Trigger_Hit = "hit";

        /// <summary>
        /// Resource paths are relative, with no leading slash and no file extension.
        /// </summary>
        public const string CatchCatBoard_PrefabPath = "Prefab/XXLGame/CatchCatBoard";
        public const string HexTile_PrefabPath = "Prefab/XXLGame/HexTile";
        public const string HexGizmo_PrefabPath = "Prefab/XXLGame/HexGizmo";
        public const string PointGizmo_PrefabPath = "Prefab/XXLGame/PointGizmo";
        /// <summary>
        /// This is an enum value rather than a path, kept here with the board assets.
        /// </summary>
        public const ElnoNia.EEleCfgId ObstacleEle = ElnoNia.EEleCfgId.Rock;
        public const string UnitCat_PrefabPath = "Prefab/Cat";
        /// <summary>
        /// Both UI prefixes end in a slash, so a panel name is appended directly: "Prefab/Ui/" +
        /// "Main" gives "Prefab/Ui/Main".
        /// </summary>
        public const string ResInAB_UI_Path = "UI/";
        public const string Res_UI_Path = "Prefab/Ui/";
        public const string EleParabola_PrefabPath = "Prefab/XXLGame/EleParabola";
        public const string Ele_DiamondPrefabPath = "Prefab/Effect/effect_coupon";
        public const string PrefabPathFont_PrefabPath = "Prefab/Effect/effect_explodeFont";
        public const string goldmovePath = "Prefab/Effect/effect_explodeGlod";
        public const string Ele_EleCoronaEffectPath = "Prefab/Effect/effect_explodeGlod2";
        public const string Ele_BomberEffectPath = "Prefab/Effect/effect_FighterOfWarhead";
        public const string Ele_BomberSettlementPanelPath = "Prefab/Effect/effect_bomberEffect";
        public const string plansGradePath = "Prefab/Effect/Fighter_Lv";
        public const string PlayAudio_PrefabPath = "Audio/PlayAudio";
        public const string GIZMO_PREFAB_PATH = "Prefab/XXLGame/Ele";
        public const string Line_PrefabPath = "Prefab/GameScene/LineRenderer";

        /// <summary>
        /// Audio paths use three separate roots: "Audio/", "Audio/Effect/" or "Audio/Button/", and
        /// "AudioClip/".
        /// </summary>
        public const string Audio_EleSwitchFail_Path = "Audio/SL_XXL_MUC_SwapPiecesFailVer1";
        public const string Audio_GM_CmdOk = "Audio/Effect/SL_XXL_MUC_Economy_Stars_Gain";
        public const string Audio_AddObstacle = "Audio/Button/SL_XXL_MUC_UI_Button_Regular";
        public const string UI_ButtonClick = "AudioClip/button_click";
        public const string GM_BeatOk = "Audio/Anim/SL_XXL_MUC_Match1Ver2";
        public const string GM_BeatFail = "AudioClip/fire";
        public const string Audio_ZhuanPanPoint = "AudioClip/point";
        public const string Audio_ZhuanPanTanchu = "AudioClip/zhuanpan_tanchu";

        /// <summary>
        /// At 100 pixels per unit, a 1920-pixel width converts to 19.2 world units.
        /// </summary>
        public const float PixelPerUnit = 100f;
        public const float EleRootScale = 1f;
        /// <summary>
        /// These run from BgZOffset 50 down to Gor_Z_offset -100. For a camera looking along +z,
        /// more negative values sit nearer, so particles at -50 are in front of elements at -10.
        /// </summary>
        public const float BgZOffset = 50f;
        public const float TileZOffset = 0f;
        public const float EleZOffset = -10f;
        public const float HoleShieldZOffset = -20f;
        public const float VertexZOffset = -22f;
        public const float SelEleGizmoZOffset = -25f;
        public const float ParticleZOffset = -50f;
        public const float Gor_Z_offset = -100f;
        /// <summary>
        /// These offsets differ only by hundredths, which separates layers that share one hex tile
        /// without moving them visibly.
        /// </summary>
        public const float HexGizmo_Z_Offset = -0.01f;
        public const float HexObstacle_Z_Offset = -0.02f;
        public const float PointGizmo_Z_Offset = -0.04f;
        public const float CatZOffset = -12f;

        /// <summary>
        /// These are plain counts, not paths or offsets.
        /// </summary>
        public const int BoomEffectCount = 6;
        public const int BulletHitEffectCount = 8;
    }
}

/// <summary>
/// String fields start as empty strings, not null; the ints and the long start at zero.
/// </summary>
public class Data : MonoBehaviour
{
    private string strData = string.Empty;
    private int iData;
    private string strData1 = string.Empty;
    private int iData1;

    private string strData2 = string.Empty;
    private string strData3 = string.Empty;
    private string strData4 = string.Empty;
    private string strData5 = string.Empty;

    private int iPage;
    private int mEquitData;
    private long lData0;

    public bool IsNull;
    /// <summary>
    /// Holds a single delegate field: assigning it replaces the handler, and += chains more than
    /// one.
    /// </summary>
    public OnClickHander mOnClickHander;

    public delegate void OnClickHander(GameObject go);

    private void Start()
    {
    }

    public void OnClick()
    {
        // With no handler assigned, OnClick does nothing; otherwise the handler gets this
        // component's GameObject.
        if (mOnClickHander != null)
            mOnClickHander(gameObject);
    }
    public int IData
    {
        get { return this.iData; }
        set { this.iData = value; }
    }
    public int IData1
    {
        get { return this.iData1; }
        set { this.iData1 = value; }
    }
    public int IPage
    {
        get { return this.iPage; }
        set { this.iPage = value; }
    }
    public int MEquitData
    {
        get { return this.mEquitData; }
        set { this.mEquitData = value; }
    }
    public string StrData
    {
        get { return this.strData; }
        set { this.strData = value; }
    }
    public string StrData1
    {
        get { return this.strData1; }
        set { this.strData1 = value; }
    }
    public string StrData2
    {
        get { return this.strData2; }
        set { this.strData2 = value; }
    }
    public string StrData3
    {
        get { return this.strData3; }
        set { this.strData3 = value; }
    }
    public string StrData4
    {
        get { return this.strData4; }
        set { this.strData4 = value; }
    }
    public string StrData5
    {
        get { return this.strData5; }
        set { this.strData5 = value; }
    }
    public long LData0
    {
        get { return this.lData0; }
        set { this.lData0 = value; }
    }
}
