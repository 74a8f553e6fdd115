/*
 * Loads per-unit settings from XML elements and turns their text attributes into typed values.
 * UnitCfgData.ReadCfg reads one element, mapping strings to enums through UnitCfg's static lookup
 * tables and the CfgUtil parsers. It then derives DropFund from the drop values it has just read.
 * UnitCfg manages these records and adds the string lookups, a unit-type to object-category
 * mapping, and a search for the player's unit through a list cached on first use.
 */
using System.Collections.Generic;
using System.Xml;
using CyroZa;
using JALNEDOR;
using IntMath;
using VectorI2 = UnityEngine.Vector2Int;

namespace ElnoNia
{
    /// <summary>
    /// One unit's config record; ReadCfg is the only code that sets its properties.
    /// </summary>
    public class UnitCfgData : CfgDataBase
    {
        public int Level { get; private set; }
        public EUnitType UnitType { get; private set; }
        public EUnitL2Type UnitL2Type { get; private set; }
        public EUnitCampType CampType { get; private set; }
		public EAIMode AIMode { get; private set; }
		public dfloat StaySec { get; private set; }
        public dfloat HpRateMax { get; private set; }
		public dfloat LockYawAngleOfView { get; private set; }
        public int StoreCount { get; private set; }
        public int DropCoupon { get; private set; }
		public EUnitMoveMode MoveMode { get; private set; }
        public dfloat HitRadius { get; private set; }
        public VectorI2 CarpetSize { get; private set; }//瓦片大小
		public VectorI2 CollisionSize { get; private set; }//碰撞盒子大小
		public string AITree { get; private set; }
		public dfloat MoveSpeed { get; private set; }
		public dfloat MoveAcc { get; private set; }
		public string ShakeTime { get; private set; }
		public string ShakeStrength { get; private set; }
		public string CarrySkill { get; private set; }
		public string DeathPrefab { get; private set; }
		public string PrefabPath { get; private set; }
		public string strLineArry { get; private set; }
		public string strCreateNumRange { get; private set; }
		public int nBothDistance { get; private set; }
		public int nDieEffectType { get; private set; }

		public long DropFund { get; private set; }
        public override string ToString()
        {
			return string.Format("'{0}', ut {1}, camp {2}, mm {3}, prefab {4}. lock yaw angle {5}. l2 t {6}. lvl {7}. death {8}.", dataId,UnitType, CampType, MoveMode, PrefabPath, LockYawAngleOfView, UnitL2Type, Level, DeathPrefab);
        }

        /// <summary>
        /// Gold dropped by the unit: 0 for Special and any L2 type ordered after it, 0 for units
        /// that drop coupons, and otherwise the unit's Level. For example, a Normal unit of Level
        /// 30 with DropCoupon 0 drops 30.
        /// </summary>
        public int DropGold
        {
            get
            {
                if (UnitL2Type >= EUnitL2Type.Special)
                    return 0;

                if (DropCoupon != 0)
                    return 0;

                return Level;
            }
        }

        /// <summary>
        /// Fields are read in a fixed order because DropFund at the end uses DropGold, which reads
        /// UnitL2Type, DropCoupon and Level, so those must already be set.
        /// </summary>
        public override int ReadCfg(XmlElement ele)
        {
            mDataId = ele.GetAttribute("UnitID");
            Level = CfgUtil.ParseInt(ele.GetAttribute("Level"), 0);
            UnitType = UnitCfg.ParseUnitType(ele.GetAttribute("UnitType"));
            UnitL2Type = UnitCfg.ParseUnitL2Type(ele.GetAttribute("UnitL2Type"));
            CampType = UnitCfg.ParseCampType(ele.GetAttribute("CampType"));
			AIMode = UnitCfg.ParseAIMode(ele.GetAttribute("AIMode"));
			StaySec = CfgUtil.ParseFloat(ele.GetAttribute("StaySec"));
            HpRateMax = CfgUtil.ParseFloat(ele.GetAttribute("HpRateMax"));
			LockYawAngleOfView = CfgUtil.ParseFloat(ele.GetAttribute("LockYawAngleOfView"));
			StoreCount = CfgUtil.ParseInt(ele.GetAttribute("StoreCount"), 0);
            DropCoupon = CfgUtil.ParseInt(ele.GetAttribute("DropCoupon"), 0);
			// Unlike the CfgUtil reads, int.Parse has no default value. A missing MoveMode
			// attribute comes back from GetAttribute as an empty string, which int.Parse rejects
			// with an exception that ReadCfg does not catch.
			MoveMode = (EUnitMoveMode)int.Parse(ele.GetAttribute("MoveMode"));
            HitRadius = (dfloat)(ele.GetAttribute("HitRadius"));
            CarpetSize = StringHelper.StringToVectorI2(ele.GetAttribute("CarpetSize"));
			CollisionSize = StringHelper.StringToVectorI2(ele.GetAttribute("CollisionSize"));
			AITree = ele.GetAttribute("AITree");
			MoveSpeed = (dfloat)ele.GetAttribute("MoveSpeed");
			MoveAcc = (dfloat)ele.GetAttribute("MoveAcc");
			ShakeTime = ele.GetAttribute("ShakeTime");
			ShakeStrength = ele.GetAttribute("ShakeStrength");
			CarrySkill = ele.GetAttribute("CarrySkill");
			DeathPrefab = ele.GetAttribute("DeathPrefab");
			PrefabPath = ele.GetAttribute("PrefabPath");
			strLineArry = ele.GetAttribute("LineArry");
			strCreateNumRange = ele.GetAttribute("CreateNumRange");
			nBothDistance = CfgUtil.ParseInt(ele.GetAttribute("BothDistance"), 0);
			nDieEffectType = CfgUtil.ParseInt(ele.GetAttribute("DieEffectTgpe"), 0);
			// Total drop value in gold: DropGold plus CouponPriceOnGold (18) for each coupon.
			// Level 30 with no coupons gives 30; any coupons make DropGold 0, so DropCoupon 2
			// gives 2 × 18 = 36.
			DropFund = DropGold + DropCoupon * (long)(BlockConst.CouponPriceOnGold);
            return 0;
        }
    }

    public class UnitCfg : CfgMgr<UnitCfgData>
    {
        public const string CfgId_FighterOfPlayer = "FighterOfPlayer";
        public const string UnitType_Army = "Army";
        public const string UnitType_Building = "Building";

        /// <summary>
        /// Lookup tables from config strings to enums; keys must match the XML text exactly,
        /// because Dictionary compares strings case-sensitively by default.
        /// </summary>
        private static readonly Dictionary<string, EUnitType> mStr2UnitType = new Dictionary<string, EUnitType>() {
            { UnitType_Army, EUnitType.Army },
            { UnitType_Building, EUnitType.Building }
        };


        public const string Normal = "Normal";
        public const string Boss = "Boss";
        public const string Coupon = "Coupon";
        public const string Special = "Special";
        public const string Bomber = "Bomber";
        public const string NumberShip = "NumberShip";
        public const string LuckyUFO = "LuckyUFO";
        private static readonly Dictionary<string, EUnitL2Type> mStr2UnitL2Type = new Dictionary<string, EUnitL2Type>() {
            { Normal, EUnitL2Type.Normal },
            { Boss, EUnitL2Type.Boss },
            { Coupon, EUnitL2Type.Coupon },
            { Special, EUnitL2Type.Special },
			{ Bomber, EUnitL2Type.Bomber },
			{ NumberShip, EUnitL2Type.NumberShip },
			{ LuckyUFO, EUnitL2Type.LuckyUFO },
		};

        public const string UnitUsage_Attack = "Attack";
        public const string UnitUsage_Defence = "Defence";
        private static readonly Dictionary<string, EUnitUsage> mStr2UnitUsage = new Dictionary<string, EUnitUsage>() {
            { UnitUsage_Attack, EUnitUsage.Attack },
            { UnitUsage_Defence, EUnitUsage.Defence },
        };

        private static readonly Dictionary<string, EAIMode> mStr2AIMode = new Dictionary<string, EAIMode>() {
            { "Null", EAIMode.Null},
            { "Changeless", EAIMode.Changeless},
            { "Free", EAIMode.Free},
            { "Move", EAIMode.Move},
            { "StayForSec", EAIMode.StayForSec},
            { "MoveToBirthPoint", EAIMode.MoveToBirthPoint},
            { "MoveToSpaceAndLeave", EAIMode.MoveToSpaceAndLeave}
        };

        private static readonly Dictionary<string, EUnitCampType> mStr2CampType = new Dictionary<string, EUnitCampType>() {
            { "NPC", EUnitCampType.NPC},
            { "Player", EUnitCampType.Player}
        };

        /// <summary>
        /// On an unknown string TryGetValue writes the enum's default value, which for EAIMode is
        /// Null (0), so unknown modes become Null.
        /// </summary>
        public static EAIMode ParseAIMode(string s)
        {
            EAIMode result = EAIMode.Null;
            mStr2AIMode.TryGetValue(s, out result);
            return result;
        }
        public static EUnitType ParseUnitType(string s)
        {
            EUnitType result = EUnitType.Null;
            mStr2UnitType.TryGetValue(s, out result);
            return result;
        }

        /// <summary>
        /// An unknown L2 type name is logged as an error, and the result is still returned so that
        /// reading continues.
        /// </summary>
        public static EUnitL2Type ParseUnitL2Type(string s)
        {
            EUnitL2Type result = EUnitL2Type.Normal;
            if (!mStr2UnitL2Type.TryGetValue(s, out result))
            {
                LogHelper.ErrorFormat("Exp3892093 Parse unit l2 type failed ! '{0}'.", s);
            }
            return result;
        }

        public static EUnitCampType ParseCampType(string s)
        {
			EUnitCampType result = EUnitCampType.NPC;
            mStr2CampType.TryGetValue(s, out result);
            return result;
        }

		/// <summary>
		/// Army and Building map to their object categories; Null and any other value give
		/// EObjCategory.Null.
		/// </summary>
		public static EObjCategory UnitTypeToObjCategory(EUnitType t)
		{
			EObjCategory oc = EObjCategory.Null;
			switch (t)
			{
				case EUnitType.Null:
					break;
				case EUnitType.Army:
					oc = EObjCategory.UnitArmy;
					break;
				case EUnitType.Building:
					oc = EObjCategory.UnitBuilding;
					break;
				default:
					break;
			}
			return oc;
		}

        public static EUnitUsage ParseUnitUsage(string s)
        {
            EUnitUsage result = EUnitUsage.Null;
            mStr2UnitUsage.TryGetValue(s, out result);
            return result;
        }
		
        /// <summary>
        /// Cache for GetPlayerCfgData, filled from UnitCfg.GetAll only while it is empty, so it
        /// keeps the entries from the first non-empty fill.
        /// </summary>
        private static List<UnitCfgData> sTempUnitCfgDataList = new List<UnitCfgData>();

        /// <summary>
        /// Returns the first entry, in GetAll order, whose camp type is Player, or null when there
        /// is none.
        /// </summary>
        public static UnitCfgData GetPlayerCfgData()
        {
            if (sTempUnitCfgDataList.Count == 0)
            {
                sTempUnitCfgDataList.Clear();
                UnitCfg.GetAll(sTempUnitCfgDataList);
            }

            for (int i = 0; i < sTempUnitCfgDataList.Count; i++)
            {
                UnitCfgData it = sTempUnitCfgDataList[i];

                if (it.CampType == EUnitCampType.Player)
                {
                    return it;
                }
            }
            return null;
        }
    }
}
