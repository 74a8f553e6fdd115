/*
 * Lists string keys grouped under one game-global region, separate from the column names in fn.
 * Each constant's text equals its identifier except GetRescueGoldContinuouseCount, whose text
 * orders the words differently. UserName, PhoneNum, ZipCode, Address, UserNotes, OwnerId,
 * BattleRecordId and VipLevel carry the same text as fn constants. In any single string-keyed
 * store they therefore name the same entry.
 */
namespace JALNEDOR
{
    /// <summary>
    /// variable name
    /// </summary>
    public class vn
    {
        #region 游戏全局

        /// <summary>
        /// Like fn, these are const, so their text is fixed into calling code at build time.
        /// Changing one requires rebuilding every user. Any stored key must match the text, not the
        /// identifier.
        /// </summary>
        public const string MaxDelayTickCount = "MaxDelayTickCount";
        public const string OpenVipFunction = "OpenVipFunction";
        public const string DummyGoodNews = "DummyGoodNews";
        public const string AutoPlay = "AutoPlay";
        public const string GateNodeId = "GateNodeId";
        public const string SSNodeId = "SSNodeId";
        public const string RandomSeed = "RandomSeed";
        public const string TimeScale = "TimeScale";
        public const string TmxName = "TmxName";
        public const string LevelId = "LevelId";
        public const string BagItemData = "BagItemData";
        public const string CCStartObstacleCount = "CCStartObstacleCount";
        public const string BattleRecordId = "BattleRecordId";

        public const string RoomMode = "RoomMode";          // RR - reward race room,  async - async pk room,
        public const string RoomBonusType = "RoomBonusType";

        public const string RoomMaxPlayerCount = "RoomMaxPlayerCount";
        public const string GameRule = "GameRule";

        public const string ResidualRaceMS = "ResidualRaceMS";
        public const string RoomMaxDurationMS = "RoomMaxDurationMS";
        public const string RoomGoalScore = "RoomGoalScore";
        public const string SignupCount = "SignupCount";
        
        /// <summary>
        /// These five have the same text as the fn constants that are columns of tn.order_form_def.
        /// </summary>
        public const string UserName = "UserName";
        public const string PhoneNum = "PhoneNum";
        public const string ZipCode = "ZipCode";
        public const string Address = "Address";
        public const string UserNotes = "UserNotes";

        /// <summary>
        /// The three sign-in keys share the ContinuousSignIn stem. The count is separate from the
        /// first and last times.
        /// </summary>
        public const string ContinuousSignInCount = "ContinuousSignInCount";
        public const string FirstContinuousSignInTime = "FirstContinuousSignInTime";
        public const string LastContinuousSignInTime = "LastContinuousSignInTime";
        /// <summary>
        /// The identifier starts with Get, but the stored text is "ContinuouseGetRescueGoldCount".
        /// Code that reads this key by a raw string must use that text.
        /// </summary>
        public const string GetRescueGoldContinuouseCount= "ContinuouseGetRescueGoldCount";
        public const string GetRescueGoldMaxCount = "GetRescueGoldMaxCount";
        public const string GetRescueGoldLastReqTime = "GetRescueGoldLastReqTime";

        /// <summary>
        /// These correspond to fn.StateStartTime, StateMaxDurationSec and StateStartWater used in
        /// tn.shared_pool_def. The PrivatePool prefix keeps them distinct as keys.
        /// </summary>
        public const string PrivatePoolStateStartTime = "PrivatePoolStateStartTime"; // >当前状态起始时间
        public const string PrivatePoolStateMaxDurationSec = "PrivatePoolStateMaxDurationSec"; // >当前状态最大持续时间
        public const string PrivatePoolStateStartWater = "PrivatePoolStateStartWater"; // >当前状态起始数额

        public const string PrivatePool_GoldPoint = "PrivatePool_GoldPoint"; // >通过增减这个伪窥探值，玩法控制
        public const string PrivatePool_CouponPoint = "PrivatePool_CouponPoint"; // >通过增减这个伪窥探值，玩法控制
        /// <summary>
        /// Each _Verified key is its partner's text with "_Verified" appended, so renaming one
        /// point key means renaming its partner too.
        /// </summary>
        public const string PrivatePool_GoldPoint_Verified = "PrivatePool_GoldPoint_Verified"; // >验证
        public const string PrivatePool_CouponPoint_Verified = "PrivatePool_CouponPoint_Verified"; // >验证
        
        public const string SrvHitDownCount = "SrvHitDownCount";
        public const string SrvHitDownIncome = "SrvHitDownIncome";

        /// <summary>
        /// fn.WithdrawCoupon is a role_def column. These four are separate keys that share its
        /// prefix, and each is spelled out in full.
        /// </summary>
        public const string LastWithdrawCouponTime = "LastWithdrawCouponTime";
        public const string WithdrawCouponCountInDay = "WithdrawCouponCountInDay";
        public const string WithdrawCoupon_MaxCountInDay = "WithdrawCoupon_MaxCountInDay";
        public const string WithdrawCoupon_PayCentToUpgradeMaxCount = "WithdrawCoupon_PayCentToUpgradeMaxCount";

        public const string RewardType = "RewardType";
        public const string OwnerId = "OwnerId";

        public const string RRRoomNum = "RRRoomNum";
        public const string BetMultiple = "BetMultiple";

        public const string ATNE = "ATNE";
        public const string RTNE = "RTNE";
        
        /// <summary>
        /// Each of these holds only its own identifier as text. The values looked up under them are
        /// not part of this class.
        /// </summary>
        public const string ProductCode = "ProductCode"; //应用唯一标识码
        public const string ProductKey = "ProductKey"; //秘钥

        public const string Callback_Key = "Callback_Key"; //回调通知地址
        public const string Md5_Key = "Md5_Key"; //Md5秘钥
        public const string channel_code = "channel_code"; //渠道号
        public const string LoginVerifyUrl = "LoginVerifyUrl";


        public const string WxAppId = "WxAppId";
        public const string WxSecrect = "WxSecrect";
        public const string APPID = "APPID";

        public const string LoginKey = "LoginKey";//登录对账秘钥
        public const string PayKey = "PayKey";//支付对账秘钥
        public const string CallbackUrl = "CallbackUrl"; //支付结果回调地址 (该值要在登录后台配置)
        public const string FireIntervalSec = "FireIntervalSec"; // 枪开火间隔
        
        public const string CacheIncomePointSec = "CacheIncomePointSec"; // 缓冲收益点数
        public const string BulletBoostDamage = "BulletBoostDamage";
        public const string MiniUnitLevelToCutDownHp = "MiniUnitLevelToCutDownHp";  //  能切血的最小等级倍数，毫米检查
        public const string UnitCutDownHpChance = "UnitCutDownHpChance";    // 切血清单， b12生成， 比1小，表示最大血>=2. 

        public const string UnitOneShootDownChance = "UnitOneShootDownChance";  // 一击必死的命中率
        public const string BomberUnit_HitCoupon = "BomberUnit_HitCoupon";
        public const string BoostExRateInSuck = "BoostExRateInSuck";
        public const string BoostExRateInDrawoff = "BoostExRateInDrawoff";
        public const string UnitHpMaxFloatScale = "UnitHpMaxFloatScale"; // 生物血量最大上浮比例

        public const string UnitTurnUpHpRatio = "UnitTurnUpHpRatio"; // >单位转换血条的比例， 

        public const string OpenOfflineShop = "OpenOfflineShop"; // >离线商店开关
        public const string CalPPResidualSecRatio = "CalPPResidualSecRatio"; // 计算个人池的剩余时间的分母
        public const string MiniUnitLevelToReqHitDown = "MiniUnitLevelToReqHitDown"; // 能切血的最小等级倍数，毫秒检查
        public const string ReqHitDownSec = "ReqHitDownSec"; // 每个生物切血cd时间

        public const string BorrowCouponIPRate = "BorrowCouponIPRate"; // 借用优惠券池的比例
        public const string AutoSelTargetRateList = "AutoSelTargetRateList"; // 自动锁定目标8个数

        public const string DividePoolGroup = "DividePoolGroup"; // 是否根据玩家属性的不同，分配到不同的池
        public const string OneSharedPoolForOneRoom = "OneSharedPoolForOneRoom"; // 为每一个房间分一个共享池
        public const string MiniFundToPartakeRewardRace = "MiniFundToPartakeRewardRace"; // 参加奖励赛的最小余额
        public const string RecordRoomTaxIntervalSec = "RecordRoomTaxIntervalSec"; // 记录一次房间经费的间隔时间
        public const string DailyBenBase = "DailyBenBase";

        public const string MaxBenifitFromZeroRecharge = "MaxBenifitFromZeroRecharge"; // 新人第1天0充值，最多能领取的补偿
        public const string BenifitRatioFromNewGuyGold = "BenifitRatioFromNewGuyGold"; // 补偿=新人持有金币 * 这个值
        
        public const string MaxCouponFromZeroRecharge = "MaxCouponFromZeroRecharge"; // 新人第1天0充值，最多能领取的优惠券
        public const string CouponRatioFromRechargeSum = "CouponRatioFromRechargeSum"; // 优惠券=新人充值累计 * 这个值
        public const string MaxPrivateWaterToDrinkLucky = "MaxPrivateWaterToDrinkLucky"; // 个人池水 >= 最大时 不水吸氧池

        public const string CouponRatioPunishRatio = "CouponRatioPunishRatio"; // 领取优惠券的惩罚，惩罚>=减少领取比
        public const string PayUser_GetWinBuffRateScale = "PayUser_GetWinBuffRateScale"; // vip用户拿挂比例
        public const string SharedPoolRate2_WithWinBuff = "SharedPoolRate2_WithWinBuff"; // 法把公共池的表搬过来， 法把公共池固定放出==2 * 赔率  3% * 持有金币。有挂 公共池固定放出==2 * 赔率 2.5% * 持有金币
        public const string PayBonusWaterRatio = "PayBonusWaterRatio"; // 充值红利池 > 充值流水比例
        public const string SharedPoolPayBonusWaterBase = "SharedPoolPayBonusWaterBase"; // 充值红利池，充值赠送池，第一段 (计费点) 40%, 充值T 20%
        public const string SharedPoolPayBonusWaterRatio = "SharedPoolPayBonusWaterRatio"; // 充值赠送池，第2段 40%
        public const string SharedPoolPayBonusWaterMaxScaleFromPart1 = "SharedPoolPayBonusWaterMaxScaleFromPart1"; // 充值赠送池，第2段引用第1段的数量，最大百分比
        public const string SharedPoolPayBonusWaterRatioPart3 = "SharedPoolPayBonusWaterRatioPart3"; // 充值赠送池，第三段，平分剩下的币
        public const string SharedPoolMultipleForGiftWaterRate = "SharedPoolMultipleForGiftWaterRate"; // 1倍场赠送一次，百分之几
        public const string SharedPoolMaxMultipleForGiftWater = "SharedPoolMaxMultipleForGiftWater"; // 最大倍场赠送
        public const string SharedPoolReserveRate = "SharedPoolReserveRate"; // 公共池沉淀比例
        public const string BomberUnitHitDownRate = "BomberUnitHitDownRate"; // bomberunit固定放出
        
        public const string PrivatePool_MaxSuckContinue = "PrivatePool_MaxSuckContinue"; // 吸净系数
        public const string PrivatePoolMiniSuckRate = "PrivatePoolMiniSuckRate"; 
        public const string SuckDeadOneWaterMaxBase = "SuckDeadOneWaterMaxBase"; // 每次吸净开始时， 吸净的最大基数。  ==MaxBase + driftValue * 流水。 一次吸净一次吸杀固定放出
        public const string SuckDeadOneWaterMaxRatio = "SuckDeadOneWaterMaxRatio"; // 每次吸净开始时， 吸净的最大基数。  ==MaxBase + driftValue * 流水。 一次吸净一次吸杀固定放出

        public const string SharedPoolMiniShareWater = "SharedPoolMiniShareWater"; // 共享池最小分配水量
        public const string SharedPoolMiniDurSec = "SharedPoolMiniDurSec"; // 公共池最小持续时间
        public const string SharedPoolMaxDurSec = "SharedPoolMaxDurSec"; // 公共池最大持续时间

        public const string PrivatePoolRetrunTempWaterRatio = "PrivatePoolRetrunTempWaterRatio"; // 将临时水返回本地池的比例
        public const string PrivatePoolBottomBase = "PrivatePoolBottomBase"; // 个人池库存兜底
        public const string PrivatePoolBottomRateWithRechargeSum = "PrivatePoolBottomRateWithRechargeSum"; // 兜底 * (1 + 充值累计 / 充值累计参考)

        public const string PrivatePool_DrawOffExit_MiniKillLevel = "PrivatePool_DrawOffExit_MiniKillLevel"; // 抽成池退出鱼的最小等级值 退出鱼：一定会被打到。

        /// <summary>
        /// Has the same text as fn.VipLevel.
        /// </summary>
        public const string VipLevel = "VipLevel";
        /// <summary>
        /// fn.RoulettePersist and fn.RouletteInDay are i-coded columns of tn.role_def. These two
        /// keys add a Max suffix to those names and are separate entries.
        /// </summary>
        public const string RoulettePersistMax = "RoulettePersistMax"; // 转盘：累计持有上限
        public const string RouletteInDayMax = "RouletteInDayMax"; // 转盘：每天兑换累计上限
        /// <summary>
        /// The count and AccPointExchange_LastTime share the AccPointExchange stem but are separate
        /// keys.
        /// </summary>
        public const string AccPointExchangeCountInDay = "AccPointExchangeCountInDay"; // 玩家每天兑换完开关的累计次数。
        public const string AccPointExchange_LastTime = "AccPointExchange_LastTime";
        public const string RouletteEndTime = "RouletteEndTime"; // 转盘: 最后吃鱼时间 获取奖励
        #endregion

    }
}
