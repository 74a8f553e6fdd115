/*
 * Names database tables and describes their columns as comma-separated name:code text, with most
 * names matching constants in fn. Most tables get a const name and a const or static readonly
 * definition string. Four definitions (match node, match tree, battle record and global variable)
 * are instead built by static methods. Each of these fills a private static field on its first
 * call and returns the cached text afterwards. Names with no definition beside them, such as
 * ChannelSettingCfg or GoldRank, carry no column list in this class.
 */
using System;


namespace JALNEDOR
{
    public class tn
    {
        #region table name

        /// <summary>
        /// These start as empty strings, so the first call to each getter finds
        /// string.IsNullOrEmpty true and builds the text. They are assigned only inside those
        /// getters. If two threads make the first call at once, both may build the text, but they
        /// assign identical values. Match_ColDef serves MatchNode_GetTableColDefine.
        /// </summary>
        private static string Match_ColDef = "";
        private static string MatchTree_ColDef = "";
        private static string BattleRecord_ColDef = "";
        private static string GlobalVar_ColDef = "";

        public const string role = "role";
        /// <summary>
        /// Starts with Id and ends with LastDay, LastDayConsume and LastDayIncome. PlayMinuteSum
        /// appears here but has no constant in fn.
        /// </summary>
        public const string role_def = "Id:ull,AccountToken:s,Flags:ull,State:i,GMLevel:i,SrcPlatform:s,SrcAdvert:s,Nick:s,PoolGroup:i,Signature:s,Sex:i,Deleted:i,DeleteTime:s,CreateTime:s,LastLoginTime:s,LastPlayDurationSec:ll,TotalOnlineSec:ll,TotalPlaySec:ll,DeviceFingerMark:s,Level:i,Medal:i,Gold:ll,Coupon:ll,AccPoint:ll,Bomb:ll,RoundCount:ll,WinCount:ll,LoseCount:ll,DrawCount:ll,QuitCount:ll,MatchSignUp:ll,MatchJoin:ll,CustomData:s,Portrait:s,Exp:ll,PrivatePoolWater:ll,PrivatePoolState:i,PrivatePoolGoal:ll,PrivatePoolLastGoal:ll,SharedPoolLastDrinkTime:s,LuckyPoolLastDrinkTime:s,ExpendSum:ll,IncomeSum:ll,Consume1:ll,Income1:ll,Consume2:ll,Income2:ll,Consume3:ll,Income3:ll,PlayMinuteSum:ll,RechargeSum:ll,WithdrawCoupon:ll,GoldSend:ll,GoldRecv:ll,CouponSend:ll,CouponRecv:ll,BombSend:ll,BombRecv:ll,CouponIncomeSum:ll,CouponExpendSum:ll,Drama:s,WinBuff:i,WinBuffStartTime:s,WinBuffEndTime:s,DramaProtectEndTime:s,CreateIP:s,LastLoginIP:s,LoginCount:ll,RechargeCentInDay:ll,RCInDayRefreshTime:s,RouletteInDay:i,RoulettePersist:i,CreateBattleCount:i,TakenVipGiftLvl:i,BenBottom:ll,BenTop:ll,LastDay:s,LastDayConsume:ll,LastDayIncome:ll";
        public const string staff_account = "staff_account";
        public const string match_tree = "match_tree";
        public const string match_node = "match_node";
        public const string role_event = "role_event";
        /// <summary>
        /// role_game_event_def repeats this text exactly. They are separate literals, so editing
        /// one leaves the other unchanged.
        /// </summary>
        public const string role_event_def = "RoleEventId:ll,RoleEventType:i,RoleEventState:i,StartTime:s,OwnerId:ull,BattleRecordId:ull,Consume:ll,Income:ll,Gold:ll,Coupon:ll,AccPoint:ll,Bomb:ll,Long1:ll,Long2:ll,Long3:ll,String1:s,String2:s,TextData:s";
        public const string role_game_event = "role_game_event";
        public const string role_game_event_def = "RoleEventId:ll,RoleEventType:i,RoleEventState:i,StartTime:s,OwnerId:ull,BattleRecordId:ull,Consume:ll,Income:ll,Gold:ll,Coupon:ll,AccPoint:ll,Bomb:ll,Long1:ll,Long2:ll,Long3:ll,String1:s,String2:s,TextData:s";
        public const string announce = "announce";
        public const string announce_def = "AnnounceId:ull,CreateTime:s,AnnounceState:i,Channel:s,Level:i,Title:s,AnnounceText:s";
        public const string battle_record = "battle_record";
        public const string global_var = "global_var";
        
        public const string custom_data = "custom_data";
        public const string order_form = "order_form";
        public const string shared_pool = "shared_pool";
        public const string shared_pool_def = "PoolId:ull,PoolType:s,Water:ll,State:i,Goal:ll,LastGoal:ll,FullWater:ll,StateStartTime:s,StateMaxDurationSec:i,StateStartWater:ll,RoomLevel:i,VipWeight:i,ConsumeSum:ll,IncomeSum:ll,PlaySecSum:ll,PlayerCount:ll";
        public const string server_cfg_saving = "server_cfg_saving";
        public const string server_cfg_saving_def = "SaveKey:s,Data:s,LastModifyGM:s,LastModifyTime:s";
        public const string ChannelSettingCfg = "ChannelSettingCfg";
        public const string GameGlobal = "GameGlobal";
        public const string ServerGlobal = "ServerGlobal";
        public const string ServerRoomRule = "ServerRoomRule";
        public const string SharedPoolRule = "SharedPoolRule";
        /// <summary>
        /// Unlike its neighbours, this is static readonly rather than const. It is read at run time
        /// instead of being fixed into callers, and it cannot be used where a constant is required,
        /// such as a case label or a const initialiser.
        /// </summary>
        public static readonly string order_form_def = "Id:ull,OrderFormType:i,RoleId:ull,SrcPlatform:s,GoodsId:s,GoodsName:s,GoodsDetail:s,Cost:s,State:i,CreateTime:s,ValueOnGold:ll,PayTime:s,DeliverTime:s,DeleteTime:s,UserName:s,PhoneNum:s,ZipCode:s,Address:s,UserNotes:s,DeliveryInfo:s,DeliveryNum:s,TraceLog:s,GMAT:s";
        public const string TitleList = "TitleList";
        public const string VipCfg = "VipCfg";
        public const string Roulette = "Roulette";
        public const string ClientGlobal = "ClientGlobal";
        public const string ClientText = "ClientText";
        public const string ExchangeShop = "ExchangeShop";
        public const string ExchangeShopTitle = "ExchangeShopTitle";
        public const string SignInDaily = "SignInDaily";
        public const string RoomRule = "RoomRule";
        public const string BetMultipleSuggest = "BetMultipleSuggest";
        public const string StarPlayerList = "StarPlayerList";

        public const string GoldRank = "GoldRank";
        public const string CouponRank = "CouponRank";
        public const string BombRank = "BombRank";
        public const string RewardRaceRewardList = "RewardRaceRewardList";

        public const string RewardRacePlayerInfoList = "RewardRacePlayerInfoList";
        public const string StartPlayers_Def = "Nick:s,Portrait:s,TitleId:s,Signature:s";
        public const string RewardRaceRewardList_Def = "Reward:s";
        public const string RewardRacePlayerInfoList_Def = "RoleId:ull,Nick:s,Portrait:s,RRScore:ll,IsRoomOwner:b";
        public const string pool_event = "pool_event";
        public const string pool_event_def = "PoolEventId:ull,PoolEventType:i,StartTime:s,OwnerId:ull,BattleRecordId:ull,PoolId:ull,PoolState:i,LocalWater:ll,TempWater:ll,PoolGoal:ll,Difficulty:f,Bar:s,Gold:ll,Coupon:ll,AccPoint:ll,Bomb:ll,Long1:ll,Long2:ll,String1:s,String2:s,TextData:s";
        public const string BroadcastPlayerList = "BroadcastPlayerList";
        public const string RoleStatistic = "RoleStatistic";
        /// <summary>
        /// All five columns are s-coded here, including Gold through Bomb, which are ll-coded in
        /// role_def. PPWSum has no constant in fn.
        /// </summary>
        public const string RoleStatisticDef = "Gold:s,Coupon:s,AccPoint:s,Bomb:s,PPWSum:s";
        public const string SharedPoolStatistic = "SharedPoolStatistic";
        /// <summary>
        /// SPWSum is s-coded and has no constant in fn.
        /// </summary>
        public const string SharedPoolStatisticDef = "SPWSum:s";
        public const string OrderFormStatisticDef = "RMB:ll";

        public const string RoleBenifitTableDef = "BenifitLowerLimist:ll,BenifitUpLimit:ll,Count:i,Percent";
        public const string Drama = "Drama";
        public const string server_event = "server_event";
        public const string rmb_buy_history = "rmb_buy_history";
        /// <summary>
        /// Every column has an fn constant. CommodityId comes from fn.CommodityIDInBuyHis, not
        /// fn.CommodityID.
        /// </summary>
        public const string rmb_buy_history_def = "CommodityId:s,CommodityName:s,BuyCount:ll,BuyCountInDay:ll,LastBuyTime:s";
        public const string RoomUnitCfg = "RoomUnitCfg";
        public const string FixedPortraitList = "FixedPortraitList";
        #endregion

        /// <summary>
        /// Returns the match node column list, building it into Match_ColDef on the first call and
        /// returning the cached string afterwards. The names run from MatchNodeId to Portrait, and
        /// each matches an fn constant.
        /// </summary>
        public static string MatchNode_GetTableColDefine()
        {
            if ( string.IsNullOrEmpty( Match_ColDef ) )
            {
                Match_ColDef = 
                "MatchNodeId:ull," + 
                "FatherMatchNodeId:ull," + 
                "MatchTreeId:ull," +
                "MatchType:i," + 
                "MatchNum:i," + 
                "NodeDepth:i," + 
                "MatchState:i," + 
                "BattleRecordId:ull," + 
                "StartTime:s,"+
                "TeamIndex:i,"+
                "Role:ull,"+
                "Medal:i,"+
                "MedalChange:i,"+
                "Nick:s,"+
                "Sex:i,"+
                "Portrait:s";
            }

            return Match_ColDef;
        }

        /// <summary>
        /// Uses the same lazy pattern with MatchTree_ColDef. The text ends with a comma after
        /// SignupRoleList:s, so another column would be appended as a further "Name:code," piece.
        /// </summary>
        public static string MatchTree_GetTableColDefine()
        {
            if ( string.IsNullOrEmpty( MatchTree_ColDef ) )
            {
                MatchTree_ColDef = 
                    "MatchTreeId:ull," + 
                    "MatchType:i," +
                    "MatchNum:i," + 
                    "MatchTreeState:i," + 
                    "SignupTime:s," + 
                    
                    "OpenTime:s," +
                    "SignupRoleList:s," 
                    ;
            }

            return MatchTree_ColDef;
        }


        /// <summary>
        /// Caches into BattleRecord_ColDef on first use. WinnerRoleId, Role0 and Role1 have no fn
        /// constants, while Medal0 through MedalChange1 match fn.Medal0 and the related constants.
        /// </summary>
        public static string BattleRecord_TableColDefine()
        {
            if (string.IsNullOrEmpty(BattleRecord_ColDef))
            {
                BattleRecord_ColDef =
                      "BattleRecordId:ull,"
                    + "StartTime:s,"
                    + "WinnerRoleId:ull,"

                    + "Role0:ull,"
                    + "Role1:ull,"
                    + "Medal0:i,"
                    + "Medal1:i,"
                    + "MedalChange0:i,"
                    + "MedalChange1:i,"

                    + "BattleRecordData,"
                    ;
            }

            return BattleRecord_ColDef;
        }


        /// <summary>
        /// Caches a two-column list, Id:ull and BaseSpeedPercent:i, into GlobalVar_ColDef. Both
        /// names are fn constants.
        /// </summary>
        public static string GlobalVar_TableColDefine()
        {
            if (string.IsNullOrEmpty(GlobalVar_ColDef ) )
            {
                GlobalVar_ColDef = 
                      "Id:ull,"
                    + "BaseSpeedPercent:i,"
                    ;
            }

            return GlobalVar_ColDef;
        }

    }
}
