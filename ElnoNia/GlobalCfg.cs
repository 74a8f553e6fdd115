/*
 * Holds game-wide tuning values: EnemyRect scales, AirLine curve and launch values, BornEnemy
 * timing and counts, bullet and boom values, unit and economy ratios, effect names and map size.
 * LoadFromFile parses one XML document whose /Config children carry each value in their Value
 * attribute, and it assigns every property in turn through the DebugConfig readers. Per-type unit
 * count limits are kept in a private dictionary and reached only through GetMaxUnitCountByL2Type.
 * Most properties have private setters, so only a reload changes them.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using CyroZa;
using IntMath;


namespace ElnoNia
{
    public class GlobalCfg : LogicSingleton<GlobalCfg>, IDisposable
    {
        public const string AttName_Value = "Value";

        public int CodeMainVersion { get; private set; }

        /// <summary>
        /// The dfloat values come from the IntMath library and are read by ReadDF from attribute
        /// text, with an empty string passed as the default text.
        /// </summary>
        public dfloat EnemyRect_XMiniScale { get; private set; }
        public dfloat EnemyRect_XMaxScale { get; private set; }
        public dfloat EnemyRect_YMiniScale { get; private set; }
        public dfloat EnemyRect_YMaxScale { get; private set; }

        public int AirLine_LaunchPointCount { get; private set; }
        public int AirLine_LaunchPointBranchCount { get; private set; }

        public dfloat AirLine_Bessel_x1_scale { get; private set; }
        public dfloat AirLine_Bessel_x2_scale { get; private set; }
        public dfloat AirLine_Launch_YMiniScale { get; private set; }
        public dfloat AirLine_Launch_YMaxScale { get; private set; }

        public dfloat AirLine_MiniBranchStepY { get; private set; }
        public dfloat AirLine_BesselNodeScaleX { get; private set; }
        public dfloat AirLine_BesselNodeScaleY { get; private set; }
        public dfloat AirLine_BesselNodeOffsetX { get; private set; }
        public dfloat AirLine_BesselNodeOffsetY { get; private set; }

        public bool AirLine_Mirror { get; private set; }
        public dfloat AirLine_MirrorOffsetY { get; private set; }
        public DVector3 AirLine_BesselB_BottomLeftOffset { get; private set; }
        public DVector3 AirLine_BesselB_BottomRightOffset { get; private set; }

        public int BornEnemy_IntervalMS { get; private set; }
        public int BornEnemy_MaxCountForEachTime { get; private set; }
        public int BornEnemy_FollowDelayMS { get; private set; }
        public int BornEnemy_MaxCountInScene { get; private set; }

        public int BulletStoreCount { get; private set; }
        public int BulletStoreCountMax { get; private set; }
        public dfloat PlayerBulletSpeed { get; private set; }
        public long PlayerBulletPrice { get; private set; }
        public dfloat PlayerBulletDamage { get; private set; }
        public dfloat PlayerSelfCurePerSec { get; private set; }

        public dfloat ReqBoomCDSec { get; private set; }
        public dfloat BoomLineSpeed { get; private set; }
        public dfloat WaitSecBeforeAutoReqEndBattle { get; private set; }
        public dfloat TriggerBoomCDSec { get; private set; }

        /// <summary>
        /// Maps a unit L2 type to its maximum count. It is filled only from the
        /// UnitL2TypeCountControl node.
        /// </summary>
        Dictionary<EUnitL2Type, int> UnitL2TypeCountControl = new Dictionary<EUnitL2Type, int>();
        /// <summary>
        /// A type with no entry gets 99999, so only the types listed in the config are held to a
        /// smaller number.
        /// </summary>
        public int GetMaxUnitCountByL2Type(EUnitL2Type l2t)
        {
            int res = 0;
            if (!UnitL2TypeCountControl.TryGetValue(l2t, out res))
            {
                res = 99999;
            }
            return res;
        }

        public dfloat UnitLevelToHpRatio { get; private set; }
        /// <summary>
        /// Unlike the properties around them, these three have public setters. Game code may change
        /// them between loads, and the next LoadFromFile overwrites the change.
        /// </summary>
        public dfloat UnitCutDownHpChance { set; get; }
        public dfloat UnitOneShootDownChance { set; get; }
        public dfloat UnitTurnUpHpRatio { set; get; }
        // 金币转换成经验值比率
        public dfloat GoldToExpRatio { get; private set; }
        public long CouponToGoldRatio { get; private set; }
        /// <summary>
        /// These initial values apply only until LoadFromFile reaches the ConsumeToAccPointRatio
        /// and IncomeToAccPointRatio reads below, which replace them.
        /// </summary>
        public dfloat ConsumeToAccPointRatio = (dfloat)"0";
        public dfloat IncomeToAccPointRatio = (dfloat)"0.1";
        public dfloat ReportConsumeIncomeGate { get; private set; }
        public dfloat CollisionDamage { get; private set; }
        public string ExplodeEffect { get; private set; }
        public string BoomEffect { get; private set; }
        public string BulletShootEffect { get; private set; }
        public string BulletHitEffect { get; private set; }

        public int MaxUnitCountInScene { get; private set; }

        public string MapName { get; private set; }
        public dfloat MapValidSizeX { get; private set; }
        public dfloat MapValidSizeY { get; private set; }

        /// <summary>
        /// The steps run in order inside one try. When a step throws, properties set before it keep
        /// their new values and all later ones keep their previous values, so a partly bad file
        /// yields a mix of old and new settings. The method returns nothing, and a failure only
        /// reaches the log.
        /// </summary>
        public void LoadFromFile(string xml_text)
        {
            XmlDocument doc = new XmlDocument();
            try
            {
                // If the text is not well-formed XML, LoadXml throws here and no property changes.
                doc.LoadXml(xml_text);

                // CodeMainVersion is read first, so it is updated even when a later step fails.
                CodeMainVersion = DebugConfig.ReadDebugConfig_ReadInt(doc, "/Config/CodeMainVersion", AttName_Value, 0);

                EnemyRect_XMiniScale = DebugConfig.ReadDebugConfig_ReadDF(doc, "/Config/EnemyRect_XMiniScale", AttName_Value, "");
                EnemyRect_XMaxScale = DebugConfig.ReadDebugConfig_ReadDF(doc, "/Config/EnemyRect_XMaxScale", AttName_Value, "");
                EnemyRect_YMiniScale = DebugConfig.ReadDebugConfig_ReadDF(doc, "/Config/EnemyRect_YMiniScale", AttName_Value, "");
                EnemyRect_YMaxScale = DebugConfig.ReadDebugConfig_ReadDF(doc, "/Config/EnemyRect_YMaxScale", AttName_Value, "");

                AirLine_LaunchPointCount = DebugConfig.ReadDebugConfig_ReadInt(doc, "/Config/AirLine_LaunchPointCount", AttName_Value, 0);
                AirLine_LaunchPointBranchCount = DebugConfig.ReadDebugConfig_ReadInt(doc, "/Config/AirLine_LaunchPointBranchCount", AttName_Value, 0);
                AirLine_Bessel_x1_scale = DebugConfig.ReadDebugConfig_ReadDF(doc, "/Config/AirLine_Bessel_x1_scale", AttName_Value, "");
                AirLine_Bessel_x2_scale = DebugConfig.ReadDebugConfig_ReadDF(doc, "/Config/AirLine_Bessel_x2_scale", AttName_Value, "");
                AirLine_Launch_YMiniScale = DebugConfig.ReadDebugConfig_ReadDF(doc, "/Config/AirLine_Launch_YMiniScale", AttName_Value, "");
                AirLine_Launch_YMaxScale = DebugConfig.ReadDebugConfig_ReadDF(doc, "/Config/AirLine_Launch_YMaxScale", AttName_Value, "");
                AirLine_MiniBranchStepY = DebugConfig.ReadDebugConfig_ReadDF(doc, "/Config/AirLine_MiniBranchStepY", AttName_Value, "");
                AirLine_BesselNodeScaleX = DebugConfig.ReadDebugConfig_ReadDF(doc, "/Config/AirLine_BesselNodeScaleX", AttName_Value, "");
                AirLine_BesselNodeScaleY = DebugConfig.ReadDebugConfig_ReadDF(doc, "/Config/AirLine_BesselNodeScaleY", AttName_Value, "");
                // The node names for these two offsets lack the AirLine_ prefix that the
                // properties carry, so the XML must use BesselNodeOffsetX and BesselNodeOffsetY.
                AirLine_BesselNodeOffsetX = DebugConfig.ReadDebugConfig_ReadDF(doc, "/Config/BesselNodeOffsetX", AttName_Value, "");
                AirLine_BesselNodeOffsetY = DebugConfig.ReadDebugConfig_ReadDF(doc, "/Config/BesselNodeOffsetY", AttName_Value, "");
                AirLine_Mirror = DebugConfig.ReadDebugConfig_ReadBool(doc, "/Config/AirLine_Mirror", AttName_Value, false);
                AirLine_MirrorOffsetY = DebugConfig.ReadDebugConfig_ReadDF(doc, "/Config/AirLine_MirrorOffsetY", AttName_Value, "");
                // Both offsets are read as text and converted by the StringToDVector3 extension,
                // so the text must be in whatever form that method accepts.
                AirLine_BesselB_BottomLeftOffset = DebugConfig.ReadDebugConfig_ReadString(doc, "/Config/AirLine_BesselB_BottomLeftOffset", AttName_Value, "").StringToDVector3();
                AirLine_BesselB_BottomRightOffset = DebugConfig.ReadDebugConfig_ReadString(doc, "/Config/AirLine_BesselB_BottomRightOffset", AttName_Value, "").StringToDVector3();

                BornEnemy_IntervalMS = DebugConfig.ReadDebugConfig_ReadInt(doc, "/Config/BornEnemy_IntervalMS", AttName_Value, 0);
                BornEnemy_MaxCountForEachTime = DebugConfig.ReadDebugConfig_ReadInt(doc, "/Config/BornEnemy_MaxCountForEachTime", AttName_Value, 0);
                BornEnemy_FollowDelayMS = DebugConfig.ReadDebugConfig_ReadInt(doc, "/Config/BornEnemy_FollowDelayMS", AttName_Value, 0);
                BornEnemy_MaxCountInScene = DebugConfig.ReadDebugConfig_ReadInt(doc, "/Config/BornEnemy_MaxCountInScene", AttName_Value, 0);

                BulletStoreCount = DebugConfig.ReadDebugConfig_ReadInt(doc, "/Config/BulletStoreCount", AttName_Value, 0);
                BulletStoreCountMax = DebugConfig.ReadDebugConfig_ReadInt(doc, "/Config/BulletStoreCountMax", AttName_Value, 0);
                PlayerBulletSpeed = DebugConfig.ReadDebugConfig_ReadDF(doc, "/Config/PlayerBulletSpeed", AttName_Value, "");
                PlayerBulletDamage = DebugConfig.ReadDebugConfig_ReadDF(doc, "/Config/PlayerBulletDamage", AttName_Value, "");
                PlayerSelfCurePerSec = DebugConfig.ReadDebugConfig_ReadDF(doc, "/Config/PlayerSelfCurePerSec", AttName_Value, "");

                ReqBoomCDSec = DebugConfig.ReadDebugConfig_ReadDF(doc, "/Config/ReqBoomCDSec", AttName_Value, "");
                BoomLineSpeed = DebugConfig.ReadDebugConfig_ReadDF(doc, "/Config/BoomLineSpeed", AttName_Value, "");
                WaitSecBeforeAutoReqEndBattle = DebugConfig.ReadDebugConfig_ReadDF(doc, "/Config/WaitSecBeforeAutoReqEndBattle", AttName_Value, "");
                TriggerBoomCDSec = DebugConfig.ReadDebugConfig_ReadDF(doc, "/Config/TriggerBoomCDSec", AttName_Value, "");

                // The value holds type,count pairs separated by semicolons. For example, "X,3;Y,5"
                // gives two entries, provided UnitCfg.ParseUnitL2Type accepts X and Y.
                string pn = DebugConfig.ReadDebugConfig_ReadString(doc, "/Config/UnitL2TypeCountControl", AttName_Value, "");
                // Cleared before parsing, so a reload replaces the limits instead of merging them,
                // and an empty node leaves no limits.
                UnitL2TypeCountControl.Clear();
                string[] pv = pn.Split(';');
                for (int i = 0; i < pv.Length; ++i)
                {
                    var v = pv[i];

                    // Empty pieces, such as the one after a trailing semicolon, are skipped. A
                    // piece that does not split into exactly two parts on commas is ignored.
                    if (v.Length > 0)
                    {
                        string[] kv = v.Split(',');
                        if (kv.Length == 2)
                        {
                            EUnitL2Type l2t = UnitCfg.ParseUnitL2Type(kv[0]);
                            // A non-integer count, or a type that appears twice so that Add
                            // throws, stops the whole load here. Every property read after this
                            // loop then keeps its previous value.
                            int cc = int.Parse(kv[1]);
                            UnitL2TypeCountControl.Add(l2t, cc);
                        }
                    }
                }

                // The int result widens into this long property, so the XML value must still fit
                // in an int; the same holds for CouponToGoldRatio.
                PlayerBulletPrice = DebugConfig.ReadDebugConfig_ReadInt(doc, "/Config/PlayerBulletPrice", AttName_Value, 0);
                GoldToExpRatio = DebugConfig.ReadDebugConfig_ReadDF(doc, "/Config/GoldToExpRatio", AttName_Value, "");
                CouponToGoldRatio = DebugConfig.ReadDebugConfig_ReadInt(doc, "/Config/CouponToGoldRatio", AttName_Value, 0);
                ConsumeToAccPointRatio = DebugConfig.ReadDebugConfig_ReadDF(doc, "/Config/ConsumeToAccPointRatio", AttName_Value, "");
                IncomeToAccPointRatio = DebugConfig.ReadDebugConfig_ReadDF(doc, "/Config/IncomeToAccPointRatio", AttName_Value, "");
                UnitLevelToHpRatio = DebugConfig.ReadDebugConfig_ReadDF(doc, "/Config/UnitLevelToHpRatio", AttName_Value, "");
                UnitCutDownHpChance = DebugConfig.ReadDebugConfig_ReadDF(doc, "/Config/UnitCutDownHpChance", AttName_Value, "");
                UnitOneShootDownChance = DebugConfig.ReadDebugConfig_ReadDF(doc, "/Config/UnitOneShootDownChance", AttName_Value, "");
                UnitTurnUpHpRatio = DebugConfig.ReadDebugConfig_ReadDF(doc, "/Config/UnitTurnUpHpRatio", AttName_Value, "");
                ReportConsumeIncomeGate = DebugConfig.ReadDebugConfig_ReadDF(doc, "/Config/ReportConsumeIncomeGate", AttName_Value, "");

                CollisionDamage = DebugConfig.ReadDebugConfig_ReadDF(doc, "/Config/CollisionDamage", AttName_Value, "");
                ExplodeEffect = DebugConfig.ReadDebugConfig_ReadString(doc, "/Config/ExplodeEffect", AttName_Value, "");
                BoomEffect = DebugConfig.ReadDebugConfig_ReadString(doc, "/Config/BoomEffect", AttName_Value, "");
                BulletShootEffect = DebugConfig.ReadDebugConfig_ReadString(doc, "/Config/BulletShootEffect", AttName_Value, "");
                BulletHitEffect = DebugConfig.ReadDebugConfig_ReadString(doc, "/Config/BulletHitEffect", AttName_Value, "");
                // Read separately from BornEnemy_MaxCountInScene; the two values are not tied
                // together here.
                MaxUnitCountInScene = DebugConfig.ReadDebugConfig_ReadInt(doc, "/Config/MaxUnitCountInScene", AttName_Value, 0);
                MapName = DebugConfig.ReadDebugConfig_ReadString(doc, "/Config/MapName", AttName_Value, "");
                MapValidSizeX = DebugConfig.ReadDebugConfig_ReadDF(doc, "/Config/MapValidSizeX", AttName_Value, "");
                MapValidSizeY = DebugConfig.ReadDebugConfig_ReadDF(doc, "/Config/MapValidSizeY", AttName_Value, "");
            }
            catch (System.Exception ec)
            {
                // Only the exception message is logged, at info level, and nothing is passed back
                // to the caller.
                JALNEDOR.Singleton<LogHelper>.Inst.Log.InfoFormat("Exp7320518 Load debug config failed ! Msg :{0}", ec.Message);
            }
        }
    }
}
