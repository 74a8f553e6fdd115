/*
 * Collects string constants that name database columns, plus a small indexed set of five player
 * properties. The column definition strings in tn list many of the same names, each followed by a
 * type code. The properties Gold, Coupon, AccPoint, Bomb and RMB are also numbered. EPropertyIndex
 * gives each one a slot, the two dictionaries convert between slot and column name, and
 * PropertyNames lists the names in slot order. PropertyArrayToString prints an array laid out by
 * those slots. The enum, the dictionaries, the array and the format string must agree in
 * membership and order.
 */
using System;
using System.Collections.Generic;


namespace JALNEDOR
{
    /// <summary>
    /// field name
    /// </summary>
    public class fn
    {
        /// <summary>
        /// Reads positions 0 to 4 of the array, which match the EPropertyIndex ordinals Gold
        /// through RMB. The array therefore needs at least EPropertyIndex.Count (5) elements. A
        /// shorter array throws IndexOutOfRangeException, a null array throws
        /// NullReferenceException, and elements past index 4 are ignored.
        /// </summary>
        public static string PropertyArrayToString( long [] array )
        {
            // Each long is formatted in the current culture with the default format, so no group
            // separators are added. For example, the array {100, 5, 0, 2, 9} yields "g 100, c 5,
            // ap 0, b 2. r 9.".
            string str = String.Format( "g {0}, c {1}, ap {2}, b {3}. r {4}.",
                                        array [ 0 ], 
                                        array [ 1 ], 
                                        array [ 2 ], 
                                        array [ 3 ],
                                        array [ 4 ] );
            return str;
        }

        #region SQL column name

        /// <summary>
        /// Every constant in this region holds its own identifier as its text, except CommodityID
        /// and CommodityIDInBuyHis. Const values are fixed into referencing code at build time, so
        /// changing one requires rebuilding every assembly that uses it. The text must also stay
        /// equal to the name used in tn's definition strings, such as role_def.
        /// </summary>
        public const string PasswordHash = "PasswordHash";
        public const string GMGroup = "GMGroup";
        /// <summary>
        /// Is the first column of tn.role_def, tn.order_form_def and the global variable
        /// definition. Its text "Id" differs in case from CommodityID's "ID", and string keys
        /// compare case-sensitively.
        /// </summary>
        public const string Id = "Id";
        public const string AccountToken = "AccountToken";
        public const string Flags = "Flags";
        public const string State = "State";
        public const string GMLevel = "GMLevel";
        /// <summary>
        /// Is listed as an s-coded column in both tn.role_def and tn.order_form_def.
        /// </summary>
        public const string SrcPlatform = "SrcPlatform";
        public const string SrcAdvert = "SrcAdvert";
        public const string Nick = "Nick";
        public const string PoolGroup = "PoolGroup";
        public const string Sex = "Sex";
        /// <summary>
        /// Time columns such as DeleteTime, CreateTime and LastLoginTime carry the s code in
        /// tn.role_def, the same code used for text like Nick. DBDefine.DateTimeLongAgo is likewise
        /// a string.
        /// </summary>
        public const string Deleted = "Deleted";
        public const string DeleteTime = "DeleteTime";
        public const string CreateTime = "CreateTime";
        public const string LastLoginTime = "LastLoginTime";
        public const string LastPlayDurationSec = "LastPlayDurationSec";
        public const string TotalOnlineSec = "TotalOnlineSec";
        public const string TotalPlaySec = "TotalPlaySec";
        public const string DeviceFingerMark = "DeviceFingerMark";
        /// <summary>
        /// Is shared by tn.role_def and tn.announce_def, both with the i code.
        /// </summary>
        public const string Level = "Level"; // 战斗等级
        /// <summary>
        /// Appears in tn.role_def and in the match node definition, both coded i.
        /// </summary>
        public const string Medal = "Medal";
        public const string RoundCount = "RoundCount";
        public const string WinCount = "WinCount";
        public const string LoseCount = "LoseCount";
        public const string DrawCount = "DrawCount";
        public const string QuitCount = "QuitCount";
        public const string MatchSignUp = "MatchSignUp"; // 报名费
        public const string MatchJoin = "MatchJoin"; // 入场费
        public const string CustomData = "CustomData";
        /// <summary>
        /// WinBuff is i-coded in tn.role_def, and its start and end times are s-coded.
        /// </summary>
        public const string WinBuff = "WinBuff"; // 挂
        public const string WinBuffStartTime = "WinBuffStartTime"; // 挂》开始时间
        public const string WinBuffEndTime = "WinBuffEndTime"; // 挂》结束时间
        public const string DramaProtectEndTime = "DramaProtectEndTime";

        /// <summary>
        /// These match the per-player columns of tn.BattleRecord_TableColDefine, where the same 0
        /// and 1 suffixes appear on Role0 and Role1. Those two role columns have no constant here.
        /// </summary>
        public const string Medal0 = "Medal0"; // 玩家0 积分
        public const string Medal1 = "Medal1"; // 玩家1 积分
        public const string MedalChange0 = "MedalChange0"; // 玩家0 积分变化
        public const string MedalChange1 = "MedalChange1"; // 玩家1 积分变化

        public const string BattleRecordData = "BattleRecordData";
        /// <summary>
        /// Together with Gold, Coupon, AccPoint and Bomb below, RoleEventId through TextData cover
        /// every column of tn.role_event_def. They also cover tn.role_game_event_def, which has the
        /// same text. StartTime, OwnerId, BattleRecordId, Long1, Long2, String1, String2 and
        /// TextData are reused in tn.pool_event_def.
        /// </summary>
        public const string RoleEventId = "RoleEventId";
        public const string RoleEventType = "RoleEventType";
        public const string RoleEventState = "RoleEventState";
        public const string StartTime = "StartTime";
        public const string OwnerId = "OwnerId";
        public const string BattleRecordId = "BattleRecordId";
        public const string Consume = "Consume";
        public const string Income = "Income";
        public const string Long1 = "Long1";
        public const string Long2 = "Long2";
        public const string Long3 = "Long3";
        public const string String1 = "String1";
        public const string String2 = "String2";
        public const string TextData = "TextData";
        /// <summary>
        /// Is the second and last named column of tn.GlobalVar_TableColDefine, after Id.
        /// </summary>
        public const string BaseSpeedPercent = "BaseSpeedPercent";

        /// <summary>
        /// With MatchType and MatchNum below, these cover every column of
        /// tn.MatchTree_GetTableColDefine. That list runs MatchTreeId, MatchType, MatchNum,
        /// MatchTreeState, SignupTime, OpenTime, SignupRoleList.
        /// </summary>
        public const string MatchTreeId = "MatchTreeId";
        public const string MatchTreeState = "MatchTreeState";
        public const string SignupTime = "SignupTime";
        public const string OpenTime = "OpenTime";
        public const string SignupRoleList = "SignupRoleList";

        /// <summary>
        /// Every column of tn.MatchNode_GetTableColDefine has a constant in this class.
        /// MatchTreeId, BattleRecordId, StartTime, Medal, Nick, Sex and Portrait are shared with
        /// other tables.
        /// </summary>
        public const string MatchNodeId = "MatchNodeId";
        public const string FatherMatchNodeId = "FatherMatchNodeId";
        public const string MatchType = "MatchType";
        public const string MatchNum = "MatchNum";
        public const string NodeDepth = "NodeDepth";
        public const string MatchState = "MatchState";
        public const string TeamIndex = "TeamIndex";
        /// <summary>
        /// Its text "Role" is a separate key from RoleId and from the battle record's Role0 and
        /// Role1.
        /// </summary>
        public const string Role = "Role";
        public const string MedalChange = "MedalChange";
        
        /// <summary>
        /// With Nick, these make up tn.StartPlayers_Def, in which all four columns are s-coded.
        /// </summary>
        public const string Portrait = "Portrait";
        public const string Signature = "Signature";
        public const string TitleId = "TitleId";


        /// <summary>
        /// These five are the indexed properties, in EPropertyIndex order. Gold through Bomb are
        /// ll-coded columns of tn.role_def. RMB is not in role_def and appears in
        /// tn.OrderFormStatisticDef.
        /// </summary>
        public const string Gold = "Gold";
        public const string Coupon = "Coupon";
        public const string AccPoint = "AccPoint";
        public const string Bomb = "Bomb";
        public const string RMB = "RMB";
        public const string Exp = "Exp";
        /// <summary>
        /// The four PrivatePool columns are part of tn.role_def. State is i-coded, and the three
        /// amounts are ll-coded.
        /// </summary>
        public const string PrivatePoolWater = "PrivatePoolWater";
        public const string PrivatePoolState = "PrivatePoolState";
        public const string PrivatePoolGoal = "PrivatePoolGoal";
        public const string PrivatePoolLastGoal = "PrivatePoolLastGoal";
        public const string SharedPoolLastDrinkTime = "SharedPoolLastDrinkTime"; // 上次享受公共池奖励时间
        public const string LuckyPoolLastDrinkTime = "LuckyPoolLastDrinkTime"; // 上次享受幸运池奖励时间
        /// <summary>
        /// ExpendSum and IncomeSum are role_def columns. IncomeSum also appears in
        /// tn.shared_pool_def, next to ConsumeSum.
        /// </summary>
        public const string ExpendSum = "ExpendSum"; // 支出累计
        public const string IncomeSum = "IncomeSum"; // 收入累计
        public const string Consume1 = "Consume1"; // 支出1
        public const string Income1 = "Income1"; // 收入1
        public const string Consume2 = "Consume2"; // 支出2
        public const string Income2 = "Income2"; // 收入2
        public const string Consume3 = "Consume3"; // 支出3
        public const string Income3 = "Income3"; // 收入3
        /// <summary>
        /// Is a column of tn.shared_pool_def. tn.role_def does not list PlaySecSum.
        /// </summary>
        public const string PlaySecSum = "PlaySecSum"; // 游戏时长累计
        public const string RechargeSum = "RechargeSum"; // 充值累计
        public const string WithdrawCoupon = "WithdrawCoupon"; // 兑换累计
        public const string GoldSend = "GoldSend"; // 赠与
        public const string GoldRecv = "GoldRecv";
        public const string CouponSend = "CouponSend"; // 赠与
        public const string CouponRecv = "CouponRecv";
        public const string BombSend = "BombSend"; // 赠与
        public const string BombRecv = "BombRecv";
        public const string CouponIncomeSum = "CouponIncomeSum";
        public const string CouponExpendSum = "CouponExpendSum";
        public const string Drama = "Drama";
        public const string CreateIP = "CreateIP"; // 创建账户IP
        public const string LastLoginIP = "LastLoginIP"; // 上次登录IP
        public const string LoginCount = "LoginCount"; // 累计登入次数
        /// <summary>
        /// RechargeCentInDay is ll-coded in tn.role_def, and its refresh time RCInDayRefreshTime is
        /// s-coded.
        /// </summary>
        public const string RechargeCentInDay = "RechargeCentInDay"; // 今日充值
        public const string RCInDayRefreshTime = "RCInDayRefreshTime"; // 今日充值刷新时间
        public const string RouletteInDay = "RouletteInDay"; // 转盘今日已转
        public const string RoulettePersist = "RoulettePersist"; // 转盘累计持有
        public const string CreateBattleCount = "CreateBattleCount"; // 创建私人房
        public const string TakenVipGiftLvl = "TakenVipGiftLvl"; // 领取过的vip礼包
        public const string BenBottom = "BenBottom"; // 补偿兜底 , +"_" +( RoomLevel -1);
        public const string BenTop = "BenTop"; // 补偿封顶 , +"_" +( RoomLevel -1);

        /// <summary>
        /// These three are the last columns of tn.role_def: LastDay is s-coded, and the two amounts
        /// are ll-coded.
        /// </summary>
        public const string LastDay = "LastDay"; // 账户>今天
        public const string LastDayConsume = "LastDayConsume"; // 账户>今天>支出
        public const string LastDayIncome = "LastDayIncome"; // 账户>今天>收入


        /// <summary>
        /// Is used by tn.order_form_def and tn.RewardRacePlayerInfoList_Def, in both cases with the
        /// ull code.
        /// </summary>
        public const string RoleId = "RoleId";

        /// <summary>
        /// GoodsId through GMAT, plus ZipCode below, are columns of tn.order_form_def. Cost carries
        /// the s code, while ValueOnGold carries ll.
        /// </summary>
        public const string  GoodsId = "GoodsId";
        public const string GoodsName = "GoodsName";
        public const string Cost = "Cost";
        public const string PayTime = "PayTime";
        public const string DeliverTime = "DeliverTime";
        public const string UserName = "UserName";
        public const string PhoneNum = "PhoneNum";
        public const string Address = "Address";
        public const string UserNotes = "UserNotes";
        public const string DeliveryInfo = "DeliveryInfo";
        public const string DeliveryNum = "DeliveryNum";
        public const string TraceLog = "TraceLog";
        public const string GoodsDetail = "GoodsDetail";
        public const string ValueOnGold = "ValueOnGold";
        public const string OrderFormType = "OrderFormType";
        public const string GMAT = "GMAT";

        public const string Name = "Name";
        /// <summary>
        /// Sits between PhoneNum and Address in tn.order_form_def. vn.ZipCode has the same text.
        /// </summary>
        public const string ZipCode = "ZipCode";

        /// <summary>
        /// Its text is "ID", not its identifier. The buy-history table uses CommodityIDInBuyHis
        /// ("CommodityId") instead. Since keys compare case-sensitively, "ID", "Id" and
        /// "CommodityId" are three distinct names.
        /// </summary>
        public const string CommodityID = "ID"; // 商品Id
        public const string CommodityName = "CommodityName"; // 商品名称
        public const string IconUrl = "IconUrl"; // 图标网络路径
        public const string Type = "Type"; // 类型 1。不限 2，不达上限才提示。
        public const string MaxBuyCountInDay = "MaxBuyCountInDay"; // 每天最大购买次数（被消耗前）
        public const string MaxBuyCount = "MaxBuyCount"; // 最大购买次数（被消耗前）
        public const string BuyCDHourList = "BuyCDHourList"; // 购买冷却小时数列表
        public const string MinPayCent = "MinPayCent"; // 原价
        public const string Items = "Items"; // 购买时， 额外赠送的道具列表
        public const string Description = "Description"; // 描述
        public const string Description2 = "Description2"; // 描述2
        public const string Discount = "Discount"; //省xx金币
        public const string PrivatePoolInRate = "PrivatePoolInRate"; // 抽水率
        public const string ReviewMode = "ReviewMode"; // 审核模式
        public const string WelcomeMsg = "WelcomeMsg"; // 欢迎语

        public const string GoldToNewGuy = "GoldToNewGuy";
        public const string CouponToNewGuy = "CouponToNewGuy";
        public const string WaterToNewGuy = "WaterToNewGuy";
        public const string TaxRate = "TaxRate";
        public const string MaxGoldToRescue = "MaxGoldToRescue"; // 红包救济持有上限
        public const string RescueGoldMaxCount = "RescueGoldMaxCount"; // 每天最大领用数
        public const string RescueGold = "RescueGold";
        public const string MiniIncomeToBroadcast = "MiniIncomeToBroadcast"; // 最小在公告中播报的充值金额
        public const string MiniDifInSuck = "MiniDifInSuck"; // 最小吸分基数
        public const string MaxDifInSuck = "MaxDifInSuck"; // 最大吸分基数
        public const string MiniDifInDrawOff = "MiniDifInDrawOff"; // 最小吐分基数
        public const string MaxDifInDrawOff = "MaxDifInDrawOff"; // 最大吐分基数
        public const string CouponRate = "CouponRate"; // 优惠券兑换比
        public const string PoolMiniDurSec = "PoolMiniDurSec"; // 池最小持续时间
        public const string PoolMaxDurSec = "PoolMaxDurSec"; // 池最大持续时间
        public const string PoolMaxIncomePointRatioInSuck = "PoolMaxIncomePointRatioInSuck"; // >收益/额度>收益/额度

        public const string PlayerRechargeRanges = "PlayerRechargeRanges";
        public const string PrivatePooMaxSuckRate = "PrivatePooMaxSuckRate"; // >私人池>吸净系数
        public const string PrivatePoolSuckAllOdds = "PrivatePoolSuckAllOdds";

        /// <summary>
        /// Both belong to tn.RewardRacePlayerInfoList_Def. IsRoomOwner there is the only b-coded
        /// column in these definitions, and RRScore is ll-coded.
        /// </summary>
        public const string IsRoomOwner = "IsRoomOwner"; // 是否为房主
        public const string RRScore = "RRScore"; // 奖励赛播报的fscore

        /// <summary>
        /// Is the only column of tn.RewardRaceRewardList_Def.
        /// </summary>
        public const string Reward = "Reward";

        /// <summary>
        /// With CreateTime and Level, these form tn.announce_def. AnnounceId is ull-coded, and
        /// AnnounceState and Level are i-coded.
        /// </summary>
        public const string AnnounceId = "AnnounceId";
        public const string AnnounceState = "AnnounceState";
        public const string Channel = "Channel";
        public const string Title = "Title";
        public const string AnnounceText = "AnnounceText";

        /// <summary>
        /// These form tn.server_cfg_saving_def, where all four columns, LastModifyTime included,
        /// are s-coded.
        /// </summary>
        public const string Data = "Data";
        public const string LastModifyGM = "LastModifyGM";
        public const string LastModifyTime = "LastModifyTime";
        public const string SaveKey = "SaveKey";

        /// <summary>
        /// These columns, together with State, FullWater, RoomLevel, VipWeight, ConsumeSum,
        /// IncomeSum, PlaySecSum and PlayerCount, form tn.shared_pool_def. PoolType is s-coded.
        /// </summary>
        public const string PoolId = "PoolId";
        public const string PoolType = "PoolType";

        public const string Water = "Water"; // >池余额

        public const string Goal = "Goal"; // >当前状态目标线
        public const string LastGoal = "LastGoal"; // >上次目标

        public const string StateStartTime = "StateStartTime"; // >状态起始时间
        public const string StateMaxDurationSec = "StateMaxDurationSec"; // >状态最大持续时间
        public const string StateStartWater = "StateStartWater"; // >当前状态起始数额

        /// <summary>
        /// PlayerCount, FullWater, VipWeight and ConsumeSum are columns of tn.shared_pool_def.
        /// </summary>
        public const string PlayerCount = "PlayerCount";
        public const string FullWater = "FullWater";
        public const string VipWeight = "VipWeight";
        public const string ConsumeSum = "ConsumeSum";
        public const string EventId = "EventId";
        public const string EventType = "EventType";
        public const string InGameOrderId = "InGameOrderId";
        public const string ChannelOrderId = "ChannelOrderId";

        public const string FitGold = "FitGold"; // 可以买多少Fit枪, 导表表示
        public const string MiniGold = "MiniGold"; // >可以推送鱼的最小窥探值. 导表表示
        public const string MaxGold = "MaxGold"; // >可以推送鱼的最利窥探值, 导表表示
        public const string FitMinFireSec = "FitMinFireSec";
        public const string MultipleList = "MultipleList";
        public const string RoomLevel = "RoomLevel";
        public const string RoomBenifitUpLimit = "RoomBenifitUpLimit";
        public const string AddTempWaterIntervalSec = "AddTempWaterIntervalSec";
        public const string AddTempWaterAvg = "AddTempWaterAvg";
        public const string TaxLend = "TaxLend";
        public const string TaxPerMinutePerPlayer = "TaxPerMinutePerPlayer";
        public const string WinRate = "WinRate";
        public const string WinBuffSec = "WinBuffSec";
        public const string GoodLuckDifScale = "GoodLuckDifScale";
        public const string BadLuckDifScale = "BadLuckDifScale";
        public const string BenToDifList = "BenToDifList";

        /// <summary>
        /// These, along with Gold through Bomb and the shared event columns, form
        /// tn.pool_event_def. Difficulty there is the only f-coded column in the definitions.
        /// </summary>
        public const string PoolEventId = "PoolEventId";
        public const string PoolEventType = "PoolEventType";

        public const string PoolState = "PoolState";
        public const string LocalWater = "LocalWater";
        public const string TempWater = "TempWater";
        public const string PoolGoal = "PoolGoal";
        public const string Difficulty = "Difficulty";
        public const string Bar = "Bar";

        public const string VipWeightLevel = "VipWeightLevel";
        public const string FullGoldRateForOne = "FullGoldRateForOne";
        public const string FundLowerLimit = "FundLowerLimit";
        public const string Fund = "Fund";
        public const string Father = "Father";
        
        public const string CDSec = "CDSec";
        public const string ProtectSec = "ProtectSec";

        public const string TriggerType = "TriggerType";
        public const string Trigger = "Trigger";
        public const string Operation = "Operation";
        public const string PayCent = "PayCent";
        public const string PayGold = "PayGold";

        public const string AUCount = "AUCount";
        public const string PUCount = "PUCount";
        public const string PUAURate = "PUAURate";
        public const string ARPU = "ARPU";
        public const string CostCoupon = "CostCoupon";
        public const string CostGold = "CostGold";

        /// <summary>
        /// CommodityIDInBuyHis, CommodityName, BuyCount, BuyCountInDay and LastBuyTime cover every
        /// column of tn.rmb_buy_history_def.
        /// </summary>
        public const string CommodityIDInBuyHis = "CommodityId"; // 商品Id
        public const string BuyCount = "BuyCount"; // 购买次数（被消耗前）
        public const string BuyCountInDay = "BuyCountInDay"; // 当天购买次数（被消耗前）
        public const string LastBuyTime = "LastBuyTime"; // 最后一次购买时间
        
        public const string VipLevel = "VipLevel";
        public const string YuanMini = "YuanMini";
        public const string CentGift = "CentGift";
        public const string VIPIcon = "VIPIcon";

        public const string RescueNumber = "RescueNumber";

        public const string MatchPanelLock = "MatchPanelLock";
        public const string PhoneCommodityLock = "PhoneCommodityLock";
        public const string EntityCommodityLock = "EntityCommodityLock";
        public const string CommodityCount = "CommodityCount";
        public const string UnitID = "UnitID";
        public const string UnitList = "UnitList";
        public const string ArmorMin = "ArmorMin";
        public const string ArmorMax = "ArmorMax";
        public const string HitDownRate = "HitDownRate";
        public const string Index = "Index";
        public const string ItemList = "ItemList";
        public const string Weight = "Weight";
        public const string Roulette = "Roulette";
        public const string IntegralCommodityCount = "IntegralCommodityCount";
        public const string PortraitId = "PortraitId";
        public const string Url = "Url";


        /// <summary>
        /// Has no explicit values, so Avatar is 0, which is also default(EPropertyLocation), and
        /// InRoom is 1.
        /// </summary>
        public enum EPropertyLocation
        {
            Avatar,     // 生命体的属性
            InRoom,     // 房间内的属性
        };

        /// <summary>
        /// Gold is pinned to 0, and the members after it follow as 1 to 4. Null is -1, outside 0 to
        /// Count-1, and has no entry in either dictionary or in PropertyNames.
        /// </summary>
        public enum EPropertyIndex
        {
            Null = -1,
            Gold = 0,
            Coupon,
            AccPoint,
            Bomb,
            RMB,

            /// <summary>
            /// Count is 5 because it follows RMB (4), so it equals the number of real slots. A new
            /// property must go before Count. It must also be added to both dictionaries, to
            /// PropertyNames and to PropertyArrayToString.
            /// </summary>
            Count,
        };

        /// <summary>
        /// Maps column text to slot with the default ordinal, case-sensitive comparer. "Gold" gives
        /// EPropertyIndex.Gold, but "gold" is not found. The indexer throws KeyNotFoundException
        /// for unknown names, and TryGetValue returns false. The field cannot be reassigned, but
        /// its entries can still be changed by any caller.
        /// </summary>
        public static readonly Dictionary< string, EPropertyIndex > PropertyName2IndexDic = new Dictionary<string, EPropertyIndex> 
        {
            { Gold, EPropertyIndex.Gold},
            { Coupon, EPropertyIndex.Coupon},
            { AccPoint, EPropertyIndex.AccPoint},
            { Bomb, EPropertyIndex.Bomb},
            { RMB, EPropertyIndex.RMB},
        };

        /// <summary>
        /// Is the exact inverse of PropertyName2IndexDic and must list the same five pairs. Looking
        /// up EPropertyIndex.Null or Count through the indexer throws KeyNotFoundException.
        /// </summary>
        public static readonly Dictionary< EPropertyIndex, string > PropertyIndex2NameDic = new Dictionary<EPropertyIndex, string> 
        {
            { EPropertyIndex.Gold, Gold},
            { EPropertyIndex.Coupon, Coupon},
            { EPropertyIndex.AccPoint, AccPoint},
            { EPropertyIndex.Bomb, Bomb},
            { EPropertyIndex.RMB, RMB},
        }; 

        /// <summary>
        /// Is ordered by slot, so PropertyNames[(int)EPropertyIndex.Bomb] is "Bomb", at index 3.
        /// Its length of 5 equals EPropertyIndex.Count, and its elements can be overwritten by
        /// callers.
        /// </summary>
        public static readonly string [] PropertyNames = new string[]
        {
            Gold, Coupon, AccPoint, Bomb, RMB
        };
    
        #endregion // SQL column name
    }
}
