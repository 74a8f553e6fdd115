/*
 * Gathers shared constants and small data holders for the game logic: error codes, local storage
 * keys, timing and pricing constants, board geometry, and records for camps, player briefs, drops,
 * collection counts and commodity type checks. Most members are compile-time constants or static
 * readonly values that other code reads. The few methods work only from their own fields and these
 * constants. For example, DropInfo's fall time combines a row distance with
 * BoardDefine.TileSideLen and the gravity value from the debug config.
 */
using System;
using JALNEDOR;
using IntMath;
using CyroZa;
using VectorI2 = UnityEngine.Vector2Int;

namespace ElnoNia
{
    /// <summary>
    /// 回合的错误码
    /// </summary>
    public class BlockErrorNum
    {
        /** 请求更新客户端 */
        public const int NeedUpdateClient = 1008604;
        /** ping登录服失败*/
        public const int PingLoginTot = 1002;
        /** 认证失败*/
        public const int VerifyAuthorizeFailed = 1003;
        /** ping网关服失败*/
        public const int PingGateTot = 1005;
        /** 进入游戏失败*/
        public const int EnterGameFailed = 1006;
    }

    /// <summary>
    /// 本地存储变量名
    /// </summary>
    public class PlayerPrefsVarName
    {
        /** 全局设置_音效开关 */
        public const string SoundClose = "SoundClose";
        /** 全局设置_背景音乐开关 */
        public const string MusicClose = "MusicClose";
        /** 全局设置_相机震动开关 */
        public const string ShakecCamera = "ShakecCamera";

        /** 体力值 */
        public const string Energy = "Energy";
        /** 星星数量 */
        public const string Star = "Star";
        /** 上次通关关卡 */
        public const string LastPassedLevel = "LastPassedLevel";
        /** 上次恢复体力的时间 */
        public const string LastIncEnergyTime = "LastIncEnergyTime";
        /** 背包数据 */
        public const string SimpleBagItemData = "SimpleBagItemData";
        /** 抓猫猫引导的次数 */
        public const string CatchCatGuideCount = "CatchCatGuideCount";
    }
	
	/// <summary>
	/// 通用常量
	/// </summary>
    public class BlockConst
    {
        public const int FirstLevelId = 1;
        public const int GoldMax = 99999999;
        public const int StarMax = 99999999;

        /** 逻辑帧长度(单位毫秒) */
        public const long BLOCK_TICK_INTERVAL_MS = 50L;
        /// <summary>
        /// The same 50 ms tick as BLOCK_TICK_INTERVAL_MS, held as a double for floating-point time
        /// math, so the two must be kept equal; at 50 ms per tick one second holds 20 ticks.
        /// </summary>
        public const double BLOCK_TICK_INTERVAL_MS_DOUBLE = 50d;
        /** 最长回合时间 */
        public const long RoundDurationMaxMS = 1440000L;
        /** 回合周期长度 */
        public const long RoundPeriodLengthMS = 480000L;

		/** SP回合中，玩家离线多长时间才落跑 */
        public const long WaitOfflinePlayerTimeMS = 90000L;

        /** 结算时，等待几帧 */
        public const long FinalInputDelayTickMax = 20;

        /** 在快速配对阶段，此玩家身上除了配对的NetworkIdentity对象以外的对象，得延迟5秒构建 */
        public const long QuickMatchDataTotMS = 5000L;

        /** 角色简要信息的表结构 */
        public const string RoleBrief_TableDef = "Id:ull,Nick:s,Medal:i,Sex:i,Portrait:s";

        /** 红蓝阵营 */
        public const int CAMP_COUNT = 2;

        /** 六角格的关卡id */
        public const uint HexLevelId = 660001u;

		/// <summary>
		/// Animation durations in milliseconds: an element swap takes 250 ms, which is five 50 ms
		/// ticks, and an elimination takes exactly one tick.
		/// </summary>
		public const long SwitchEleMS = 250L;
		public const long EliminateEleMS = 50L;
        public const long START_GAME_CDMS = 500L;
        public const long PreGameAnimMS = 500L;

        /// <summary>
        /// The three masks split a 32-bit block value into fields: the top byte for type, the
        /// middle two bytes for theme and the low byte for color. For 0x01020304 they give
        /// 0x01000000, 0x00020300 and 0x04; the type and theme results stay in place and need a
        /// shift to become small numbers.
        /// </summary>
        public const uint BLOCK_TYPE_MASK = 0xFF000000;
        public const uint BLOCK_THEME_MASK = 0x00FFFF00;
        public const uint BLOCK_COLOR_MASK = 0xFF;

		/** 炸弹模型的cfgId */
		public const int ModelCfgIdBombUnit = 100;
		/** 补给模型的cfgId */
		public const int ModelCfgIdMendUnit = 101;

        /// <summary>
        /// 模型用的表的cfgId, 当前500是小兵
        /// </summary>
        public const int ModelCfgIdUnit = 500;

        /** 各种结点 */
        public const string CfgId_EndPoint = "EndPoint";
        public const string CfgId_Nest = "Nest";

        /** 测试用的位置和导航 */
        public const string CfgId_UnitForTestPlace = "Wall01";
        public const string CfgId_UnitForTestNavigator = "Fish01";
        /** 测试用的地图 */
        public const string TestTmxName = "test01";
        /** 测试用的团队数量 */
        public const int TestMonsterTeamAmount = 200;
        /// <summary>
        /// Returns the pat duration in seconds: 300 while the debug LongTot switch is on, otherwise
        /// PoiTotSec, which is 19.
        /// </summary>
        public static double GetPoiTotSec()
        {
            if (LogicSingleton<DebugConfig>.Inst.LongTot)
                return 300d;

            return PoiTotSec;
        }
        /** 拍打时间 */
        public const double PoiTotSec = 19d;

        /** 帧同步用的严肃性，false表示每帧可能会不断下沉一点，但不会造成回退的现象 */
        public const bool SeriousFrameSync = false;

        /** （无用） 记录相邻两帧操作桶的尺寸，2表示两帧的操作都绑定一帧的网络包 */
        public const int TickBucketSize = 5;
        /** （无用） 记录的延迟帧的尺寸，4表示第0次需要再等4帧，无需把第0次插入，在0-3重解析不准备的情况下要插入验证包 */
        public const int DelayBucketCount = 6;

        /** 操作延迟的帧值，这是经验值 */
        public const int ReqOperationDelayTick = 1;

        /// <summary>
        /// Start points of the round periods in steps of RoundPeriodLengthMS (480000 ms); three
        /// periods together reach RoundDurationMaxMS of 1440000 ms.
        /// </summary>
        public static readonly long[] RoundPeriodPointMS = new long[] { 0L, 480000L, 960000L };

        public static readonly DateTime MaxUnixDateTime = new DateTime(2038, 1, 1);

        public static readonly DateTime DateTimeLongLongAgo = new DateTime(2000, 1, 1, 0, 0, 0);  //比我给团队申请还早发生
        public const string DateTimeLongLongAgoStr = "2000-01-01 00:00:00";

        public const string TitleIdPrefix = "Title";

        public const string ATNRTN_DK = "<ATNRTN_DK_PLACEHOLDER>";

        /// <summary>
        /// 开炮频率，次/秒
        /// </summary>
        public const double FireFrequence = 5d;


        /// <summary>
        /// 最小下注倍率。无论谁开火，服务都按 能够下注的最小倍率来扣除相应的金币
        /// </summary>
        public const long BetMultipleMini = 10;

        /// <summary>
        /// 炸弹的标价，数值是金币
        /// </summary>
        public const long BombPriceOnGold = 200000L;

        /// <summary>
        /// 点券的标价，数值是金币
        /// </summary>
        public const long CouponPriceOnGold = 18L;

        /// <summary>
        /// 人民币1分钱折合的玩家金币
        /// </summary>
        public const long CentPriceOnGold = 100L;

        public const string ExchangeShopCfgId_GMGift = "600";

        /// <summary>
        /// 1级房配置
        /// </summary>
        public const int RoomLv1 = 1;

        /// <summary>
        /// 2级房配置
        /// </summary>
        public const int RoomLv2 = 2;

        /// <summary>
        /// 3级房配置
        /// </summary>
        public const int RoomLv3 = 3;

        /// <summary>
        /// 允许同ip分享获得点券
        /// </summary>
        public const bool AllowShareCouponIP = true;

        /// <summary>
        /// Selects the algorithm at compile time; because it is a const, it is baked into calling
        /// code at build time, so changing it needs dependent code rebuilt.
        /// </summary>
        public const EAlgorithm CurAlgorithm = EAlgorithm.BetWithBoss;

		/// <summary>
		/// 本场难度是该场玩家的下注比还是单注
		/// </summary>
        public const bool CalDifficultyByBen = true;

        /// <summary>
        /// 使用sys_cfg_room274加载房间中单位的概率
        /// </summary>
        public const bool UseRoomUnitCfg = true;

        /// <summary>
        /// 大分使用的，这是个超大的常数
        /// </summary>
        public const float BigBigFloat = 1E9f;
        public const double BigBigDouble = 9.99999999E8;
        public const int BigBigInt = 999999999;
        public const long BigBigLong = 999999999;
    };

    /// <summary>
    /// Camp record holding a camp index, a camp type and an owner id; CampIndexEnemy and
    /// CampIndexPlayer name the two index values, and the index is read-only after construction
    /// while type and owner stay public fields.
    /// </summary>
    public class CampInfo
    {
        public const int CampIndexEnemy = 0;
        public const int CampIndexPlayer = 1;

        private int mCampIndex;
        public EUnitCampType mCampType;
        public ulong mOwnerId;

        public CampInfo(int camp_index, EUnitCampType type, ulong owner_id)
        {
            mCampIndex = camp_index;
            mCampType = type;
            mOwnerId = owner_id;
        }

        /// <summary>
        /// Builds a new CampInfo from the same three values, so later writes to one instance's
        /// public fields don't reach the other.
        /// </summary>
        public CampInfo Clone()
        {
            return new CampInfo(mCampIndex, mCampType, mOwnerId);
        }

        /// <summary>
        /// 和红蓝没关系，但体系设计发现，逻辑简洁，上层再给索引赋予实际意义吧
        /// </summary>
        public int campIndex
        {
            get { return mCampIndex; }
        }

        public override string ToString()
        {
            string strIdentityIdList = "";

            return string.Format("{0}, {1}, {2}", mCampType, mCampIndex, strIdentityIdList);
        }
    }

    /// <summary>
    /// Pairs a role id with a DataVessel the object creates itself; the constructor calls
    /// CopyFrom(dv) on that vessel rather than storing the caller's dv reference.
    /// </summary>
    public class PlayerInfoBrief
    {
        private ulong mRoleId = 0;
        private DataVessel mDV = new DataVessel();
        public PlayerInfoBrief(ulong role_id, DataVessel dv)
        {
            mRoleId = role_id;
            mDV.CopyFrom(dv);
        }

        public ulong roleId
        {
            get { return mRoleId; }
        }

        public DataVessel dv
        {
            get { return mDV; }
        }

        public override string ToString()
        {
            // Reads the Nick field from row 0 of the role table inside the vessel.
            string nick = mDV.TableFieldGetStr("role", 0, "Nick");
            return string.Format("{0}, '{1}',", mRoleId,nick);
        }
    }

    /// <summary>
    /// 记录逻辑中需要共享的数据
    /// </summary>
    public class BoardDefine
    {
        /// <summary>
        /// 方格块边长
        /// </summary>
        public static readonly dfloat TileSideLen = (dfloat)("1.123");
        /// <summary>
        /// Float form of TileSideLen, converted once at type initialisation, for code that works
        /// outside the fixed-point math.
        /// </summary>
        public static readonly float TileSideLenFloat = (float)TileSideLen;

        /// <summary>
        /// 区域的中心点
        /// </summary>
        public static readonly DVector3 MapPos = new DVector3(dfloat.zero, dfloat.zero, dfloat.zero);

        /// <summary>
        /// 方格半径
        /// </summary>
        public static readonly dfloat HexTileR = (dfloat)("0.6");

        /// <summary>
        /// 六边形横向直径
        /// </summary>
        public static readonly dfloat HexTile_R_W = (dfloat)("1.732");

        /// <summary>
        /// 六边形纵向直径
        /// </summary>
        public static readonly dfloat HexTile_R_H = (dfloat)("2");

        /// <summary>
        /// 六边形横向距离
        /// </summary>
        public static readonly dfloat HexTile_R_SpaceX = (dfloat)("1.732");

        /// <summary>
        /// 六边形纵向距离
        /// </summary>
        public static readonly dfloat HexTile_R_SpaceY = (dfloat)("1.5");
    }

	/// <summary>
	/// One element's fall on the board: which element falls, the grid cell it starts from, the cell
	/// it lands in, and whether it enters from outside the board.
	/// </summary>
	public class DropInfo
	{
		public EEleCfgId mSrcEle = EEleCfgId.Null;
		public VectorI2 mFromGrid;
		public VectorI2 mDesGrid;
		public bool mDropFromOutside;

		public DropInfo(EEleCfgId et, VectorI2 from_grid, VectorI2 des_grid, bool drop_from_outside)
		{
			mSrcEle = et;
			mFromGrid = from_grid;
			mDesGrid = des_grid;
			mDropFromOutside = drop_from_outside;
		}

		public override string ToString()
		{
			return string.Format("{0}, from {1} to {2}. fos {3}.", mSrcEle, mFromGrid, mDesGrid, mDropFromOutside);
		}

		/// <summary>
		/// 获取垂直下落所用的时间
		/// </summary>
		public long GetNeedMS()
		{
			// Fall height is the row difference times the tile side, and the time is t = sqrt(2h /
			// G) seconds, scaled to ms and truncated. For example, falling from row 5 to row 1
			// gives h = 4 × 1.123 = 4.492; with G set to 10 this is sqrt(0.8984) ≈ 0.948 s,
			// returned as about 947 ms.
			dfloat row = (dfloat)(mFromGrid.y - mDesGrid.y) * BoardDefine.TileSideLen;
			try
			{
				dfloat sec = DMath.Sqrt(dfloat.f2 * row / LogicSingleton<DebugConfig>.Inst.G);
				return (long)(sec * dfloat.f1000);
			}
			catch (Exception)
			{
				// Any exception raised by the fixed-point division or square root becomes a fall
				// time of 0 ms.
				return 0;
			}
		}
	}

	/// <summary>
	/// 各种元素收集的记录
	/// </summary>
	public class CollectEleInfo
	{
		/// <summary>
		/// 收集到了几个
		/// </summary>
		public int Count = 0;
		/// <summary>
		/// 收集总计多少个目标
		/// </summary>
		public int TargetSum = 1;

		public CollectEleInfo(int _count, int _target_sum)
		{
			Count = _count;
			TargetSum = _target_sum;
		}
	}

	public class ECommodityTypeUtil
	{
		/// <summary>
		/// 是否有可能是用于提现的商品类型
		/// </summary>
		public static bool IsForWithdraw(ECommodityType t)
		{
			// True for five consecutive enum values, from Withdraw_User_Specified up to four past
			// it; this depends on those types being declared next to each other in that order.
			return t >= ECommodityType.Withdraw_User_Specified && t <= ECommodityType.Withdraw_User_Specified + 4;
		}

        /// <summary>
        /// Gold, Prop and ByAccPoint count as in-game goods; every other type gives false.
        /// </summary>
        public static bool IsInGame(ECommodityType t)
        {
            return ( t == ECommodityType.Gold || t == ECommodityType.Prop || t == ECommodityType.ByAccPoint);
        }

        /// <summary>
        /// 是否是手机充值
        /// </summary>
        public static bool IsPhoneFare(ECommodityType t)
        {
            return (t == ECommodityType.PhoneFare);
        }

		/// <summary>
		/// 是否是实物商品
		/// </summary>
		public static bool IsEntity(ECommodityType t)
		{
			// Covers four consecutive values starting at EntityMobileBill, so entity types are
			// matched only while they stay inside that span.
			return t >= ECommodityType.EntityMobileBill && t <= ECommodityType.EntityMobileBill + 3;
		}




	}

}
