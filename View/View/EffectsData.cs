/*
 * Shared view-layer vocabulary: small enums for tips, GM commands, gizmos, pools, stage state,
 * paths, scrolling, UI layers and panel animations, plus the IGameInView contract and the
 * ResourceConst path prefixes and sizes. Several enums start with a Null or None member at zero,
 * so an unset field reads as nothing chosen. None of these types holds state or calls another.
 */
using ElnoNia;
using CyroZa;
using UnityEngine;

namespace View
{
    /// <summary>
    /// 提示气泡位置
    /// </summary>
    public enum EBubbleTipDir
    {
        Up,
        Down
    }

    public enum EFingerGMCmd
    {
        Null,
        AddProp,
        ResetProp,
        IncLevel,
        DecLevel,
        UILog,
    }

    public enum EGizmoType
    {
        Null,
        PathNode,
        EdgeLink,
        PathStart,
        PathEnd,
        Point,
    }

    public enum EOperateState
    {
        On,
        Off,
    }

    public enum EPoolType
    {
        Null,
        BlockUnit,
        HighLightLine,
        BlockUnitOnUI,
        LaunchArrow,
    }

    public enum EViewStageState
    {
        Null, 
        Running, //正常
    }

    public interface IGameInView
    {
        string GetGameName();
        void OnInit(DataVessel param);
        /// <summary>
        /// Elapsed time arrives as a long count of milliseconds, unlike the float dt taken by the
        /// view stages' Update.
        /// </summary>
        void OnUpdate(long elapse_ms);
        void OnExit(DataVessel param);
    }

    public enum PathType
    {
        /// <summary>
        /// Numbering starts at 1, so default(PathType) is 0 and matches no named member.
        /// </summary>
        Streaming = 1,
        Persistent = 2,
    }

    public enum ScrollStatus
    {
        Stopped, //已停止

        SpeedUp, // 加速
        MaxSpeed,// 匀速
        SpeedDown,// 减速
        Init,     // before the first ReqSpeedUp
    }

    public enum UILayer
    {
        None,
        /// <summary>
        /// Bottom, Normal and Top are single bits (1, 2 and 4), so they can be OR-combined. The
        /// later values are not single bits: Guide = 50 contains bit 2, which is Normal, and System
        /// = 101 contains bits 1 and 4, so mixing them bitwise gives overlapping results.
        /// </summary>
        Bottom = 1 << 0,
        Normal = 1 << 1,
        Top = 1 << 2,

        /// <summary>
        /// 新手指引
        /// </summary>
        Guide = 50,
        /// <summary>
        /// 系统层级
        /// </summary>
        SystemTip = 100,
        System  = 101,
        Marquee = 102,
        Loading = 150,
    }


    public static class ResourceConst
    {
        //资源路径相关
        public const string PATH_CONFIG = "Config/";
        public const string PATH_Text = "Text/";
        public const string PATH_Prefab = "Prefab/";
        /// <summary>
        /// Each prefix ends with a slash, so a file name can be appended straight after it.
        /// </summary>
        public const string Path_Prefab_Unit = "Prefab/Unit/";
        public const string Path_Prefab_GameScene = "Prefab/GameScene/";
        public const string PATH_Prefab_BlockGame = "Prefab/BlockGame/";
        public const string PATH_Prefab_UIPart = "Prefab/UIPart/";
        public const string PATH_SCENE = "Scenes/";

        public const float ModelUnitSpriteSideLen = 26f;
        public const float PixelCountPerUnit = 100f;
    }

    public enum UIPanelAnim
    {
        None,
        DOScale_SmallToBig,
        DOScale_BigToSmall,

        DOMove_LeftToScreen,
        DOMove_ScreenToLeft,

        DOMove_RightToScreen,
        DOMove_ScreenToRight,

        DOMove_TopToScreen,
        DOMove_ScreenToTop,

        DOMove_BottomToScreen,
        DOMove_ScreenBottom,

        DoFade_FadeIn,
        DoFade_FadeOut,
    }
}
