using System.Xml;
using CyroZa;
using IntMath;

namespace ElnoNia
{
    #region data
    // twin of the fuller EEleFunMask in ProjStdConst.cs, which is the one built
#if TWIN_IN_PROJSTDCONST_CS
    /// <summary>
    /// Bit flags; several may be combined in one FunMask value.
    /// </summary>
    public enum EEleFunMask
    {
        FunNormal = 0x0001,
        FunBomb = 0x0002,
        FunRainbow = 0x0004,
        FunPos = 0x0008,
    }
#endif
    #endregion

    public class EleCfgData : CfgDataBase
    {
        public string Name { get; private set; }
        public EEleFunMask FunMask { get; private set; }
        public int TriggerMS { get; private set; }
        public int AnimCDMS { get; private set; }
        public dfloat Radius { get; private set; }
        public dfloat BoomEnergy { get; private set; }
        public string Prefab { get; private set; }
        public string TriggerEffect1 { get; private set; }
        public string TriggerEffect2 { get; private set; }

        public EEleCfgId Ele { get; private set; }

        /// <summary>
        /// EleID must be a decimal integer; otherwise int.Parse throws and CfgMgr drops the record.
        /// Other numeric attributes fall back to 0.
        /// </summary>
        public override int ReadCfg(XmlElement ele)
        {
            mDataId = ele.GetAttribute("EleID");
            Name = ele.GetAttribute("Name");
            FunMask = (EEleFunMask)CfgUtil.ParseInt(ele.GetAttribute("FunMask"));
            TriggerMS = CfgUtil.ParseInt(ele.GetAttribute("TriggerMS"));
            AnimCDMS = CfgUtil.ParseInt(ele.GetAttribute("AnimCDMS"));
            Radius = CfgUtil.ParseFloat(ele.GetAttribute("Radius"));
            BoomEnergy = CfgUtil.ParseFloat(ele.GetAttribute("BoomEnergy"));
            Prefab = ele.GetAttribute("Prefab");
            TriggerEffect1 = ele.GetAttribute("TriggerEffect1");
            TriggerEffect2 = ele.GetAttribute("TriggerEffect2");

            Ele = (EEleCfgId)((uint)int.Parse(mDataId));
            return 0;
        }

        public static bool IsNormalEle(EEleCfgId ele)
        {
            return ele >= EEleCfgId.NormalStart &&
                ele <= EEleCfgId.NormalEnd;
        }

        public static bool IsBomb(EEleCfgId ele)
        {
            return ele >= EEleCfgId.BombStart &&
                ele <= EEleCfgId.BombEnd;
        }

        /// <summary>
        /// True when either the bomb or the rainbow bit is set.
        /// </summary>
        public static bool CanTrigger(EleCfgData cfg)
        {
            return (cfg.FunMask & EEleFunMask.FunBomb) != 0 ||
                (cfg.FunMask & EEleFunMask.FunRainbow) != 0;
        }
    }

    public class EleCfg : CfgMgr<EleCfgData>
    {
        /// <summary>
        /// Builds the key with the same int conversion ReadCfg uses, so ids round-trip to the same
        /// string.
        /// </summary>
        public static EleCfgData GetCfgData(EEleCfgId eid)
        {
            string strid = ((int)((uint)eid)).ToString();
            return GetCfgData(strid);
        }

        static ListEx<EleCfgData> sTempCfgList = new ListEx<EleCfgData>();
        /// <summary>
        /// Appends to res_list without clearing it. Uses a shared static buffer, so calls must not
        /// overlap.
        /// </summary>
        public static void GetAllBombCfg(ListEx<EleCfgData> res_list)
        {
            sTempCfgList.Clear();
            GetAll(sTempCfgList);
            for (int i = 0; i < sTempCfgList.Count; ++i)
            {
                var cfg = sTempCfgList[i];
                if (EleCfgData.IsBomb(cfg.Ele))
                {
                    res_list.Add(cfg);
                }
            }
        }
    }
}
