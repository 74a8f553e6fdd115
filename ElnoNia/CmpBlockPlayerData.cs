/*
 * Keeps one player's data in three DataVessels: role data taken from the owning object, custom
 * data decoded from the role's CustomData field, and an order-form vessel. Most logic is static
 * and works on any vessel, so the same rules apply to loaded avatars, room copies and lock copies.
 * The exchange-shop check runs in a fixed order: commodity lookup, AccPoint daily quota, withdraw
 * daily quota from the VIP row, cost affordability, then buy count and cooldown from the
 * rmb_buy_history table. Properties (Gold, Coupon, AccPoint, Bomb) are read from row 0 of the
 * "role" table and converted to a gold value at 1, 18 and 200000, with AccPoint counted as 0. Cost
 * strings of the form "Name,value;" are parsed into dictionaries and then into arrays indexed by
 * fn.EPropertyIndex.
 */
using JALNEDOR;
using CyroZa;
using System;
using System.Collections.Generic;

namespace ElnoNia
{
    /// <summary>
    /// 数据块:玩家数据 (包括历史)
    /// </summary>
    public class CmpBlockPlayerData : ObjCmp
    {
        /// <summary>
        /// Fallback for LastWithdrawCouponTime when the variable was never set, so a player who
        /// never withdrew reads as having last withdrawn far in the past.
        /// </summary>
        public const string DateTimeLongLongAgo = "2000-01-01 00:00:00";

        public const bool LimitSingleCommodityBuyCountInDay = false;

        // 角色数据
        public DataVessel roleData { get { return Obj.dv; } }

        // 自定义数据
        public DataVessel customData { get { return mCustomData; } }

        // 单据数据
        public DataVessel orderFormData { get { return mOrderFormData; } }

        /// <summary>
        /// Reads Id from row 0 of the role table. Any exception is logged and 0 is returned, so 0
        /// stands for both "not loaded" and "error".
        /// </summary>
        public ulong roleId
        {
            get
            {
                try
                {
                    var avatarData = Obj.dv;
                    return avatarData.TableFieldGetULong("role", 0, "Id");
                }
                catch (System.Exception ex)
                {
                    LogHelper.Error(ex.ToString());
                }
                return 0;
            }
        }

        /// <summary>
        /// Same pattern as roleId: the Nick column of role row 0, or "" after a logged exception.
        /// </summary>
        public string nick
        {
            get
            {
                try
                {
                    var avatarData = Obj.dv;
                    return avatarData.TableFieldGetStr("role", 0, "Nick");
                }
                catch (System.Exception ex)
                {
                    LogHelper.Error(ex.ToString());
                }
                return "";
            }
        }

        /// <summary>
        /// Portrait column of role row 0, or "" after a logged exception.
        /// </summary>
        public string portrait
        {
            get
            {
                try
                {
                    var avatarData = Obj.dv;
                    return avatarData.TableFieldGetStr("role", 0, "Portrait");
                }
                catch (System.Exception ex)
                {
                    LogHelper.Error(ex.ToString());
                }
                return "";
            }
        }        

        // 关于话费
        public string GetLastWithdrawTime()
        {
            // Returned as the stored text, not parsed into a DateTime.
            return customData.VarGetStr("LastWithdrawCouponTime", DateTimeLongLongAgo);
        }
        public int GetWithdrawCountInDay()
        {
            var cur = customData.VarGetInt("WithdrawCouponCountInDay", 0);
            return cur;
        }
        /// <summary>
        /// Defaults to 1 when the variable is absent. The shop check itself takes its limit from
        /// the VIP row's CommodityCount, not from this variable.
        /// </summary>
        public int GetWithdrawCountInDayMax()
        {
            var max = customData.VarGetInt("WithdrawCoupon_MaxCountInDay", 1);
            return max;
        }
        /// <summary>
        /// Returns 0 when the variable is absent.
        /// </summary>
        public long GetRechargeCentToUpgrade()
        {
            var cent = customData.VarGetLong("WithdrawCoupon_PayCentToUpgradeMaxCount",0);
            return cent;
        }

        /// <summary>
        /// Starts empty. It is filled only by LoadAvatarData, which rebuilds it from the role data.
        /// </summary>
        private DataVessel mCustomData = new DataVessel(false, null, false);
        private DataVessel mOrderFormData = new DataVessel(false, null, false);

        public CmpBlockPlayerData(LogicObj obj) : base(obj)
        { }

        /// <summary>
        /// The lifecycle hooks do nothing. All state changes happen through the explicit load and
        /// property methods below.
        /// </summary>
        public override void OnAttach(ILogicObjFactory factory)
        {
        }

        public override void OnStart()
        {

        }

        public override void OnUpdateMS(long ElapseMS)
        {
            // do nothing, now
        }

        public override void PreDestroy(string reason = "")
        {
        }

        public override void OnLogicEvent(int event_id, params object[] args)
        {
        }


        //----------------------------------------------------
        //  自定义
        //----------------------------------------------------
        public string GetPlayerDataBrief()
        {
            // Dumps role data, a newline, then custom data, for logging.
            var me = this;
            var cs = me.roleData.ToString();
            cs += "\n";
            cs += me.customData.ToString();
            return cs;
        }
        public int LoadAvatarData(byte[] bytes)
        {
            // The role vessel must be loaded first, because custom data is decoded from a field of
            // the freshly loaded role row. The returned code is the role loader's result only.
            int ret = DirtyData.LoadDataVesselFromBytes(bytes, roleData, true);
            LoadCustomDataFromAvatarData(roleData, mCustomData);
            return ret;
        }

        static public int LoadCustomDataFromAvatarData(DataVessel role_data, DataVessel output_custom_data)
        {
            // CustomData holds Base64 text. Convert.FromBase64String throws on invalid text or
            // null, and nothing here catches it, so the exception reaches LoadAvatarData's caller.
            string str = role_data.TableFieldGetStr("role", 0, "CustomData");
            byte[] bs = System.Convert.FromBase64String(str);
            output_custom_data.LoadFromBinary(bs, true);

            // The full custom data is logged only when the LoginLog debug flag is on. The method
            // always returns 0 once it gets this far.
            if (LogicSingleton<DebugConfig>.Inst.LoginLog)
            {
                LogHelper.Info("Load custom data ============================================\n" + output_custom_data);
            }

            return 0;
        }

        static public int GetWithdrawCountInDayMaxImp(DataVessel role_data, DataVessel vip_cfg)
        {
            // Gets the VIP level from the recharge sum and finds that level's VipCfg row. If the
            // level has no row, it logs and falls back to row 0, then returns that row's
            // CommodityCount.
            var role_id = role_data.TableFieldGetULong("role", 0, "Id");
            int vip_lvl = Vip_GetLevelImp(role_data, vip_cfg);
            int cfgri = vip_cfg.TableRowFind("VipCfg", "VipLevel", new XVar(vip_lvl));
            if (cfgri < 0)
            {
                LogHelper.ErrorFormat("Exp3839209 Invalid vip cfg level. role {0}, my vip level {1}. correct it.", role_id, vip_lvl);
                cfgri = 0;
            }
            int limit = vip_cfg.TableFieldGetInt("VipCfg", cfgri, "CommodityCount");
            return limit;
        }

        //-----------------------------
        //  兑换检查 ：：：
        //-----------------------------
        public static EForbidExchangeReason AllowBuyCheckMixImp(DataVessel role_data, DataVessel custom_data, DataVessel exchange_shop_cfg, DataVessel vip_cfg, string comm_id, out string tip_key, List<string> tip_var_list, bool print = false)
        {
            // Checks run in a fixed order and the first failure returns its reason with a tip_key.
            // tip_var_list is cleared on entry and filled only for a withdraw-count overflow. Null
            // means every check passed.
            tip_key = "";
            tip_var_list.Clear();
            // Without a role table none of the later field reads make sense, so this returns
            // Unknown.
            if (!role_data.TableFind("role"))
            {
                tip_key = "InvalidRoleData";
                return EForbidExchangeReason.Unknown;
            }

            string table_name_exch = "ExchangeShop";

            int comm_cfg_index;
            {
                // The commodity is found by its ID column. Every later read of exchange config
                // uses this row index.
                comm_cfg_index = exchange_shop_cfg.TableRowFind(table_name_exch, "ID", new XVar(comm_id));
                if (comm_cfg_index < 0)
                {
                    if (print)
                        LogHelper.InfoFormat("Invalid comm id : '{0}', cfg ri {1}.", comm_id, comm_cfg_index);
                    tip_key = "InvalidCommId";
                    return EForbidExchangeReason.InvalidCommodityId;
                }
            }

            var cur_comm_type = (ECommodityType)exchange_shop_cfg.TableFieldGetInt(table_name_exch, comm_cfg_index, "Type");

            var role_id = role_data.TableFieldGetULong("role", 0, "Id");

            // 计算vip等级
            int vip_lvl = Vip_GetLevelImp(role_data, vip_cfg);

            // 对 AccPoint 检查剩余额度
            if (ECommodityType.ACT_POINT == cur_comm_type)
            {
                // AccPoint commodities have a daily quota from the VIP config. For example, 3
                // exchanges against a max of 3 is refused. A max of 0 refuses every AccPoint
                // exchange.
                var cv = custom_data.VarGetInt("AccPointExchangeCountInDay", 0);
                var mv = VIPCfgUtil.GetAccPointExchangeInDayMax(vip_cfg, vip_lvl);
                if (!(cv < mv))
                {
                    if (print)
                        LogHelper.InfoFormat("Refuse by AccPointExchange count : '{0}', {1} / {2}.", comm_id, cv, mv);
                    tip_key = "AccPointExchangeOverflow";
                    return EForbidExchangeReason.AccPointExchangeOverflow;
                }
            }

            // A VIP level with no row falls back to row 0 rather than failing the check.
            int vip_cfg_index = vip_cfg.TableRowFind("VipCfg", "VipLevel", new XVar(vip_lvl));
            if (vip_cfg_index < 0)
            {
                LogHelper.ErrorFormat("Exp3839209 Invalid vip cfg level. role {0}, my vip level {1}. correct it.", role_id, vip_lvl);
                vip_cfg_index = 0;
            }
            var require_yuan_mini = vip_cfg.TableFieldGetLong("VipCfg", vip_cfg_index, "YuanMini");

            // Withdraw-type commodities are refused once today's count reaches the row's
            // CommodityCount, e.g. 1 used of 1. The tip variables report the stored count and the
            // WithdrawCoupon_MaxCountInDay variable, which defaults to 0 here.
            int withdrawal_limit_c = vip_cfg.TableFieldGetInt("VipCfg", vip_cfg_index, "CommodityCount");
            int withdrawal_cur_c = custom_data.VarGetInt("WithdrawCouponCountInDay", 0);
            if (ECommodityTypeUtil.IsForWithdraw(cur_comm_type))
            {
                if (!(withdrawal_cur_c < withdrawal_limit_c))
                {
                    tip_key = "WithdrawCountOverflow";
                    tip_var_list.Add(custom_data.VarGetInt("WithdrawCouponCountInDay", 0).ToString());
                    tip_var_list.Add(custom_data.VarGetInt("WithdrawCoupon_MaxCountInDay", 0).ToString());
                    return EForbidExchangeReason.WithdrawCountOverflow;
                }
            }

            // Property_CfgToDic adds to existing keys, so this shared static scratch dictionary
            // must be cleared first. Otherwise a previous call's costs would be added in.
            mTempCostDic.Clear();
            string cost_str = exchange_shop_cfg.TableFieldGetStr(table_name_exch, comm_cfg_index, "Cost");
            Property_CfgToDic(cost_str, mTempCostDic);

            // Each cost entry is compared with the role column of the same name. For example, a
            // cost of "Gold,500;" fails when Gold is 499.
            if (!HasEngouhtProperty(role_data, mTempCostDic))
            {
                tip_key = "NoEngouhtProperty";
                return EForbidExchangeReason.NoFund;
            }
            long rechargeCount = role_data.TableFieldGetLong("role", 0, "RechargeSum");

            EForbidExchangeReason reason_fbd = EForbidExchangeReason.Null;
            // The last gate is buy count and cooldown. Any result above 0.001 hours counts as
            // blocked, and the reason comes from GetBuyCDHour: LockByCD, BuyCountOverflow,
            // BuyCountInDayOverflow or InvalidCommodityId when the history table is missing.
            double cdh_need = GetBuyCDHour(exchange_shop_cfg, comm_id, custom_data, out reason_fbd, print);
            if (cdh_need > 0.001)
            {
                tip_key = "CommodityLockedByCD";
                return reason_fbd;
            }
            return EForbidExchangeReason.Null;
        }
        /// <summary>
        /// 钱是否够
        /// </summary>
        static public bool HasEngouhtProperty(DataVessel role_data, Dictionary<string, long> property_dic)
        {
            // An empty dictionary passes. Costs are checked one by one, and the method returns
            // false at the first property below its requirement.
            foreach (var kv in property_dic)
            {
                string pn = kv.Key;
                long req = kv.Value;
                var cur = GetProperty(role_data, pn);
                if( cur < req)
                {
                    return false;
                }
            }
            return true;
        }

        static public bool AllowBuyCheckByWithdrawCount(DataVessel custom_data, DataVessel exchange_cfg, string comm_id)
        {
            // An unknown commodity ID is refused.
            int cfgri = exchange_cfg.TableRowFind("ExchangeShop", "ID", new XVar(comm_id));
            if( cfgri < 0)
            {
                return false;
            }
            var comm_type = (ECommodityType)exchange_cfg.TableFieldGetInt("ExchangeShop", cfgri, "Type");
            // The condition reduces to COUPON, WITHDRAW or ACT_POINT, which return true without
            // consulting counts. Every other type passes only while WithdrawCouponCountInDay is
            // below WithdrawCoupon_MaxCountInDay, whose default is 1.
            if (!(ECommodityType.COUPON != comm_type && ECommodityType.WITHDRAW != comm_type)
                || ECommodityType.ACT_POINT == comm_type)
            {
                return true;
            }
            int cur_count = custom_data.VarGetInt("WithdrawCouponCountInDay", 0);
            int max_count = custom_data.VarGetInt("WithdrawCoupon_MaxCountInDay", 1);
            return cur_count < max_count;
        }

        /// <summary>
        /// 是否充值来够购买这个兑换物品
        /// </summary>
        public bool HasEnoughRechargeSumToBuy(DataVessel _exchangeShopCfg, string comm_id, out long need_cent, bool print = false )
        {            
            // need_cent stays 0 when the role table is absent. Otherwise the answer and the needed
            // amount come from ExchangeShopUtil, using this player's RechargeSum.
            need_cent = 0;

            if (!roleData.TableFind("role"))
                return false;

            long my_rmb_sum = roleData.TableFieldGetLong("role", 0, "RechargeSum");

            long long_ref_tmp = 0;
            bool ret = ExchangeShopUtil.HasEnoughRechargeSumToBuy(_exchangeShopCfg, comm_id, my_rmb_sum, out long_ref_tmp, print);
            need_cent = long_ref_tmp;
            return ret;
        }
        
        /// <summary>
        ///  得到兑换cd. 不检查货币是否够
        /// </summary>
        public double GetBuyCDHour(DataVessel _exchangeShopCfg, string comm_id,  bool print = false)
        {
            // Instance form over this player's custom data. The forbid reason is discarded.
            EForbidExchangeReason reason = EForbidExchangeReason.Null;
            return GetBuyCDHour(_exchangeShopCfg, comm_id, customData, out reason, print);
        }

        // 还需要CD时间
        static public double GetBuyCDHour(DataVessel cfgdv, string comm_id, DataVessel custom_data, out EForbidExchangeReason fordib_reason,  bool print)
        {
            // Return values: 0 means buyable, and also an unknown ID (reason InvalidCommodityId).
            // A positive value is the remaining cooldown in hours. 999999999 is a blocking value
            // used for a missing history table, daily or total overflow, and exceptions.
            fordib_reason = EForbidExchangeReason.Null;
            try
            {
                // 在 exchange.csv 中的数据
                int cfgri = cfgdv.TableRowFind("ExchangeShop", "ID", new XVar(comm_id));
                if ( cfgri < 0)
                {
                    LogHelper.ErrorFormat("Exp3829007 get cfg failed ! role {0}. comm id '{1}',", "", comm_id);
                    fordib_reason = EForbidExchangeReason.InvalidCommodityId;
                    return 0;
                }
                // Elapsed time is measured against local DateTime.Now.
                DateTime now_time = DateTime.Now;

                long can_buy_count_in_day = cfgdv.TableFieldGetLong("ExchangeShop", cfgri, "MaxBuyCountInDay");
                long cfg_buy_count_sum = cfgdv.TableFieldGetLong("ExchangeShop", cfgri, "MaxBuyCount");
                ECommodityType commodity_type = (ECommodityType)cfgdv.TableFieldGetInt("ExchangeShop", cfgri, "Type");

                long cur_buy_count_in_day = 0;
                long role_buy_count_sum = 0;
                // With no history row, MinValue makes the elapsed hours huge, so the cooldown is
                // always passed.
                DateTime last_buy_time = DateTime.MinValue;
                {
                    if ( !custom_data.TableFind("rmb_buy_history"))
                    {
                        if(print) LogHelper.InfoFormat("Info830416 Find table failed. table '{0}'.", "rmb_buy_history");
                        fordib_reason = EForbidExchangeReason.InvalidCommodityId;
                        return 999999999;
                    }
                    // Every history row is scanned. If several rows share the commodity ID, the
                    // last one's values are used.
                    int cur_vipt_count = custom_data.TableGetRowCount("rmb_buy_history");
                    for (int i = 0; i < cur_vipt_count; i++)
                    {
                        string cur_cid = custom_data.TableFieldGetStr("rmb_buy_history", i, "CommodityId");
                        if (cur_cid == comm_id)
                        {
                            cur_buy_count_in_day = custom_data.TableFieldGetLong("rmb_buy_history", i, "BuyCountInDay");
                            role_buy_count_sum = custom_data.TableFieldGetLong("rmb_buy_history", i, "BuyCount");
                            last_buy_time = TimeUtil.DBStringToDateTime(custom_data.TableFieldGetStr("rmb_buy_history", i, "LastBuyTime"));
                        }
                    }
                }
                if (print)
                    LogHelper.InfoFormat("Comm '{0}'. Cur buy count {1} / {2}, last buy time '{3}'.  buy cnt in day {4}/{5}.", comm_id, role_buy_count_sum, cfg_buy_count_sum, last_buy_time, cur_buy_count_in_day, can_buy_count_in_day);

                
                // A GoldSell_Unique item with a positive daily cap is blocked after any purchase
                // today, whatever the cap. For example, a cap of 5 with 1 bought today is blocked.
                if (ECommodityType.GoldSell_Unique == commodity_type)
                {
                    if (can_buy_count_in_day > 0)
                    {
                        if (cur_buy_count_in_day > 0)
                        {
                            fordib_reason = EForbidExchangeReason.BuyCountInDayOverflow;
                            return 999999999;
                        }
                    }
                }

                // 检查总购买数量
                if (cfg_buy_count_sum > 0)
                {
                    // Total-count and cooldown checks apply only when MaxBuyCount is positive, so
                    // 0 means unlimited with no cooldown. Example: 2 bought against a cap of 2
                    // gives BuyCountOverflow.
                    if (!(role_buy_count_sum < cfg_buy_count_sum))
                    {
                        if (print) LogHelper.InfoFormat("Can not buy it B. role {0}. comm '{1}', buy cnt  {2} / {3}.", "", comm_id, role_buy_count_sum, cfg_buy_count_sum);
                        fordib_reason = EForbidExchangeReason.BuyCountOverflow;
                        return 999999999;
                    }

                    // The cooldown length depends on how many have been bought so far, as looked
                    // up by ExchangeShopUtil.
                    double cdh_cfg = ExchangeShopUtil.GetBuyCDHour(cfgdv, comm_id, (int)role_buy_count_sum);
                    double elapse_hour = (now_time - last_buy_time).TotalHours;
                    if (print)
                        LogHelper.InfoFormat("role {0}. comm '{1}', cur buy count {2}. last buy t {3}. cdh {4:f2}. Elapse h {5:f2}.", "", comm_id, role_buy_count_sum, last_buy_time, cdh_cfg, elapse_hour);
                    // Example: a cooldown of 24 h with 10 h elapsed returns 14 with LockByCD.
                    if (elapse_hour < cdh_cfg)
                    {
                        double cdh_need = cdh_cfg - elapse_hour;
                        if (print) LogHelper.InfoFormat("Can not buy it B. role {0}. comm '{1}', elapse hour  {2} / {3}. Result {4:f2}.", "", comm_id, elapse_hour, cdh_cfg, cdh_need);
                        fordib_reason = EForbidExchangeReason.LockByCD;
                        return cdh_need;
                    }                    
                }

                return 0;
            }
            catch (System.Exception ex)
            {
                // After a logged exception the method returns 999999999. fordib_reason keeps
                // whatever was last assigned, Null if the exception came early.
                LogHelper.Error("Exp4892002 " + ex);
            }
            return 999999999;
        }


        //========================================================================
        #region

        static public int Vip_GetVipToUnlock(DataVessel vip_cfg, ECommodityType type)
        {
            // The lock column is chosen by commodity type. Types that are neither phone fare nor
            // entity need VIP 0.
            string table_name = "VipCfg";
            string cn_vip_between_cent_gift = "";
            if (ECommodityTypeUtil.IsPhoneFare(type))
                cn_vip_between_cent_gift = "PhoneCommodityLock";
            else if (ECommodityTypeUtil.IsEntity(type))
                cn_vip_between_cent_gift = "EntityCommodityLock";
            else
            {
                if (LogicSingleton<DebugConfig>.Inst.VipLog)
                    LogHelper.InfoFormat("Get vip to unlock : zero.");
                return 0;// 解锁vip等级，
            }
            try
            {
                int rc = vip_cfg.TableGetRowCount(table_name);
                // Rows are taken in table order, and the VipLevel of the first row whose lock flag
                // is true is returned. It falls back to 9 when no row sets the flag or reading
                // throws.
                for (int i = 0; i < rc; i++)
                {
                    int vip_level = vip_cfg.TableFieldGetInt(table_name, i, "VipLevel");
                    bool bunlock = vip_cfg.TableFieldGetBool(table_name, i, cn_vip_between_cent_gift);
                    // The logged level is the row index i, not the VipLevel column.
                    if (LogicSingleton<DebugConfig>.Inst.VipLog)
                        LogHelper.InfoFormat("Get vip to unlock : lvl {0}, '{1}' = '{2}'.", i, cn_vip_between_cent_gift, bunlock);
                    if (bunlock)
                    {
                        return vip_level;
                    }
                }
            }
            catch (System.Exception ex)
            {
                LogHelper.Error("Exp383902 exp " + ex);
            }
            return 9;  // 默认是9
        }

        // 它是由玩家目前拥有的充值金额数量来判断的
        /// <summary>
        /// 从充值总额来获得vip等级
        /// </summary>
        static public int Vip_GetLevelImp(DataVessel role_data, DataVessel vip_cfg)
        {
            long rmb = role_data.TableFieldGetLong("role", 0, "RechargeSum") / 100;
            int findlvl = 0;
            // RechargeSum is divided by 100 with integer division and compared with YuanMini. Rows
            // must be in ascending YuanMini order, because the loop stops at the first threshold
            // not reached.
            long rechagre_cent = role_data.TableFieldGetLong("role", 0, "RechargeSum") / 100;

            var table_name = "VipCfg";
            int rc = vip_cfg.TableGetRowCount(table_name);
            // Example: a sum of 25000 gives 250. With YuanMini rows 0, 100 and 300, the level of
            // the second row is returned. An empty table gives 0.
            for (int i = 0; i < rc; i++)
            {
                int vip_level = vip_cfg.TableFieldGetInt(table_name, i, "VipLevel");
                long mini_yuan = vip_cfg.TableFieldGetLong(table_name, i, "YuanMini");
                if (rechagre_cent >= mini_yuan)
                    findlvl = vip_level;
                else
                {
                    break;
                }
            }
            return findlvl;
        }
        static public long Vip_GetMiniYuanImp(DataVessel vip_cfg, int vip_level)
        {
            string table_name_vip = "VipCfg";

            int max_c = 0;
            {
                // Linear scan that returns YuanMini of the first row with a matching level, or 0
                // if no row matches.
                int rc = vip_cfg.TableGetRowCount(table_name_vip);
                for (int i = 0; i < rc; i++)
                {
                    int lvl = vip_cfg.TableFieldGetInt(table_name_vip, i, "VipLevel");
                    if (vip_level == lvl)
                    {
                        return vip_cfg.TableFieldGetLong(table_name_vip, i, "YuanMini");
                    }
                }
            }
            return 0;
        }

        

        static public long Vip_GetRescureGold(DataVessel vip_cfg, int vip_level, long default_g = 1000)
        {
            long cur_gold = 0;
            // An unknown level returns default_g, which is 1000 unless given. RescueNumber is read
            // as an int and widened.
            int vip_cfg_index = vip_cfg.TableRowFind("VipCfg", "VipLevel", new XVar(vip_level));
            if( vip_cfg_index < 0)
            {
                return default_g;
            }
            cur_gold = (long)vip_cfg.TableFieldGetInt("VipCfg", vip_cfg_index, "RescueNumber");
            return cur_gold;
        }
        
        static public bool Vip_IsRewardMatchOpen(DataVessel vip_cfg, int vip_level)
        {
            // An unknown level reads as closed. Otherwise the MatchPanelLock flag of that row is
            // returned.
            int vip_cfg_index = vip_cfg.TableRowFind("VipCfg", "VipLevel", new XVar(vip_level));
            if (vip_cfg_index < 0)
            {
                return false;
            }
            bool ret = vip_cfg.TableFieldGetBool("VipCfg", vip_cfg_index, "MatchPanelLock");
            return ret;
        }

        static public string GetVipGiftItem(DataVessel vip_cfg, int vip_level)
        {
            string gift_item = "";
            // An unknown level gives "". Otherwise the CentGift text is returned unparsed.
            int vip_cfg_index = vip_cfg.TableRowFind("VipCfg", "VipLevel", new XVar(vip_level));
            if (vip_cfg_index < 0)
            {
                return "";
            }
            gift_item = vip_cfg.TableFieldGetStr("VipCfg", vip_cfg_index, "CentGift");
            return gift_item;
        }


        //===================================================================
        //                            财产
        //===================================================================
        public long GetProperty(string col_name)
        {
            try
            {
                // Unlike the static overload, this instance form swallows any exception and
                // returns 0.
                return roleData.TableFieldGetLong("role", 0, col_name);
            }
            catch (System.Exception)
            {
                return 0;
            }
        }
        public void SetProperty(string col_name, long v)
        {
            // The value is written as given, with no range check.
            roleData.TableFieldSetLong("role", 0, col_name, v);            
        }
        static public long GetProperty(DataVessel dv, string col_name)
        {
            return dv.TableFieldGetLong("role", 0, col_name);
        }
        static public void SetProperty(DataVessel dv, string col_name, long v)
        {
            dv.TableFieldSetLong("role", 0, col_name, v);
        }
        static public long ChangeProperty(DataVessel dv, string col_name, long inc, bool avoid_negative = true, bool allow_log = true)
        {
            // With FundLog on, the log shows the change's gold value for Gold, Coupon or Bomb. For
            // example, Coupon +5 logs 90, and an AccPoint change logs nothing.
            if (allow_log && LogicSingleton<DebugConfig>.Inst.FundLog)
            {
                long gold = 0;
                long c = 0;
                long bomb = 0;
                if ("Gold" == col_name)
                { gold = inc; }
                else if ("Coupon" == col_name)
                { c = inc; }
                else if ("Bomb" == col_name)
                { bomb = inc; }
                long all_gold = gold + c * 18 + bomb * 200000;
                if (all_gold != 0)
                    LogHelper.InfoFormat("Fund Log X : Player fund + {0}. By {1}.", all_gold, col_name);
            }

            // Adds inc to the current value and stores the sum as is, so a negative inc larger
            // than the balance leaves a negative value. The return value is the change's gold
            // value.
            long cur = dv.TableFieldGetLong("role", 0, col_name);
            long aft = cur + inc;
            dv.TableFieldSetLong("role", 0, col_name, aft);
                        
            long gold_v = CalPropertyPrice(col_name, inc);
            return gold_v;
        }
        static public long CalPropertyPrice(string col_name, long inc)
        {
            // Conversion rates: Gold 1, Coupon 18, Bomb 200000, anything else 0. Example: Bomb 2
            // gives 400000.
            if (col_name == "Gold")
                return inc;
            else if (col_name == "Coupon")
                return inc * 18;
            else if (col_name == "Bomb")
                return inc * 200000;
            else
                return 0;
        }
        const long MaxGateOfReportConsumeIncome = 500000;
        static public long GetGateOfReportConsumeIncome(long gold, long coupon, long bomb)
        {
            long gold_v = GetPropertySumOnGold(gold, coupon, bomb);
            // The threshold is 1000 plus the gold value divided by 10000, capped at 500000.
            // Example: 1,000,000 gold gives 1100. The cap is reached from a value of
            // 4,990,000,000.
            var v = 1000 + gold_v / 10000;
            if (v > MaxGateOfReportConsumeIncome) v = MaxGateOfReportConsumeIncome;
            return v;
        }
        static public long GetGateOfReportConsumeIncome(DataVessel dv)
        {
            long gold = GetProperty(dv, "Gold");
            long coupon = GetProperty(dv, "Coupon");
            long bomb = GetProperty(dv, "Bomb");
            return GetGateOfReportConsumeIncome(gold, coupon, bomb);
        }
        static public long GetPropertySumOnGold(long gold, long coupon, long bomb)
        {
            // Sums gold plus coupon times 18.
            return
                gold
                + coupon * 18
                ;
        }
        static public long GetPropertySumOnGold(DataVessel dv)
        {
            long gold = GetProperty(dv, "Gold");
            long coupon = GetProperty(dv, "Coupon");
            long bomb = GetProperty(dv, "Bomb");
            // This overload counts Bomb at 200000 alongside Gold and Coupon.
            return gold + coupon * 18 + bomb * 200000;
        }
        static public string GetPropertyBrief(DataVessel dv)
        {
            return string.Format("g {0}, c {1}, ap {2}. b {3}.",
                GetProperty(dv, "Gold")
                , GetProperty(dv, "Coupon")
                , GetProperty(dv, "AccPoint")
                , GetProperty(dv, "Bomb")
                );
        }

        static public void ResetProperty(DataVessel target_dv)
        {
            // Zeroes the four wallet columns. Other role columns are untouched.
            target_dv.TableFieldSetLong("role", 0, "Gold", 0);
            target_dv.TableFieldSetLong("role", 0, "Coupon", 0);
            target_dv.TableFieldSetLong("role", 0, "AccPoint", 0);
            target_dv.TableFieldSetLong("role", 0, "Bomb", 0);
        }
        static public void CopyProperty(DataVessel src_dv, DataVessel target_dv)
        {
            // Overwrites the four wallet columns of the target with the source values.
            CopyPropertyImp(src_dv, target_dv, "Gold");
            CopyPropertyImp(src_dv, target_dv, "Coupon");
            CopyPropertyImp(src_dv, target_dv, "AccPoint");
            CopyPropertyImp(src_dv, target_dv, "Bomb");
        }
        static public void CopyPropertyImp(DataVessel src_dv, DataVessel target_dv, string col_name)
        {
            long src_pro = src_dv.TableFieldGetLong("role", 0, col_name);
            target_dv.TableFieldSetLong("role", 0, col_name, src_pro);
        }

        static public void CopyProperty_DVToArray(DataVessel src_dv, long[] des)
        {
            // The array layout is 0 Gold, 1 Coupon, 2 AccPoint, 3 Bomb. des needs at least 4
            // slots, or an IndexOutOfRangeException is thrown.
            des[0] = src_dv.TableFieldGetLong("role", 0, "Gold");
            des[1] = src_dv.TableFieldGetLong("role", 0, "Coupon");
            des[2] = src_dv.TableFieldGetLong("role", 0, "AccPoint");
            des[3] = src_dv.TableFieldGetLong("role", 0, "Bomb");
        }
        static public void CopyProperty_ArrayToDV(long[] src, DataVessel des_dv)
        {
            des_dv.TableFieldSetLong("role", 0, "Gold", src[0]);
            des_dv.TableFieldSetLong("role", 0, "Coupon", src[1]);
            des_dv.TableFieldSetLong("role", 0, "AccPoint", src[2]);
            des_dv.TableFieldSetLong("role", 0, "Bomb", src[3]);
        }
         
        static public long Property_GetSumValueOnGold(long[] property)
        {
            long gold = property[0];
            long coupon = property[1];
            long ap = property[2];
            long bomb = property[3];
            // AccPoint at index 2 adds nothing to the gold value, matching CalPropertyPrice.
            return gold + coupon * 18 + bomb * 200000;
        }

        static void ResetPropertyArray(long [] a)
        {
            // Zeroes every slot, including any beyond the four wallet indexes.
            for (int i = 0; i < a.Length; i++)
            {
                a[i] = 0;
            }
        }

        /// <summary>
        /// 把道具的配置字符串转换成上个帐号有多少钱( 钱和被折算的钱 )
        /// </summary>
        static public long Property_GetSumValueOnGold_FromCfg(string item_str)
        {
            // Locking the shared array serialises this method and
            // Property_GetSumValueOnGold_FromDic, so they cannot overwrite each other's scratch
            // dictionary and array.
            lock(mTempArrayForCal)
            {
                mTempDicForCal.Clear();
                // clear_dic is true, so the previous call's entries are dropped before parsing.
                Property_CfgToDic(item_str, mTempDicForCal, true);
                ResetPropertyArray(mTempArrayForCal);
                Property_DicToArray(mTempDicForCal, mTempArrayForCal);
                return Property_GetSumValueOnGold(mTempArrayForCal);
            }
        }
        static public long Property_GetSumValueOnGold_FromDic(Dictionary<string, long> cost_dic)
        {
            lock(mTempArrayForCal)
            {
                ResetPropertyArray(mTempArrayForCal);
                Property_DicToArray(cost_dic, mTempArrayForCal);
                return Property_GetSumValueOnGold(mTempArrayForCal);
            }
        }
        static public string Property_ArrayToString(long[] property)
        {
            return string.Format("g {0}, c {1}, a {2}, b {3}.", property[0], property[1], property[2], property[3]);
        }
        /// <summary>
        /// Builds "Name,value;" entries in the order Gold, Coupon, AccPoint, Bomb, RMB, skipping
        /// zeros. Example: g 100 and bomb 2 give "Gold,100;Bomb,2;". All zeros give "". The format
        /// is the one Property_CfgToDic reads.
        /// </summary>
        static public string Property_MakeCfg(long g, long c, long ap, long bomb, long rmb)
        {
            string cs = "";
            if (g != 0)
            {
                cs += string.Format("{0},{1};", "Gold", g);
            }
            if (c != 0)
            {
                cs += string.Format("{0},{1};", "Coupon", c);
            }
            if (ap != 0)
            {
                cs += string.Format("{0},{1};", "AccPoint", ap);
            }
            if (bomb != 0)
            {
                cs += string.Format("{0},{1};", "Bomb", bomb);
            }
            if(rmb != 0)
            {
                cs += string.Format("{0},{1};", "RMB", rmb);
            }
            return cs;
        }
        static public void Property_DicToArray(Dictionary<string, long> cost_dic, long[] des)
        {
            // Zeroes des first, then places each value at the index fn.PropertyName2IndexDic maps
            // its name to. Names missing from that map are ignored.
            for (int i = 0; i < des.Length; i++)
            {
                des[i] = 0;
            }
            foreach (var kv in cost_dic)
            {
                string cur_pn = kv.Key;
                long cur_v = kv.Value;
                fn.EPropertyIndex pro_type = (fn.EPropertyIndex)(-1);
                if (fn.PropertyName2IndexDic.TryGetValue(cur_pn, out pro_type))
                {
                    des[(int)pro_type] = cur_v;
                }
            }
        }
        static public void Property_NameValueToArray(string name, long count, long[] des)
        {
            for (int i = 0; i < des.Length; i++)
            {
                des[i] = 0;
            }
            // Same mapping for a single name. All other slots end up 0.
            fn.EPropertyIndex pro_type = (fn.EPropertyIndex)(-1);
            if (fn.PropertyName2IndexDic.TryGetValue(name, out pro_type))
            {
                des[(int)pro_type] = count;
            }
        }

        /// <summary>
        /// Shared static scratch objects. mTempArrayForCal also serves as the lock for the two
        /// gold-sum helpers.
        /// </summary>
        private static Dictionary<string, long> mTempCostDic = new Dictionary<string, long>();
        private static Dictionary<string, long> mTempDicForCal = new Dictionary<string, long>();
        /// <summary>
        /// Five slots, of which the gold sum reads the first four.
        /// </summary>
        private static long[] mTempArrayForCal = new long[5];

        static public void Property_CfgToArray(string cfg_value, long[] des)
        {
            // Uses its own shared scratch dictionary, cleared before each parse.
            sTempPropertyDic.Clear();
            Property_CfgToDic(cfg_value, sTempPropertyDic);
            Property_DicToArray(sTempPropertyDic, des);
        }
        private static Dictionary<string, long> sTempPropertyDic = new Dictionary<string, long>();

        static public void Property_CfgToDic(string cfg_value, Dictionary<string, long> cost_dic, bool clear_dic = false)
        {
            if (clear_dic)
                cost_dic.Clear();
            // Entries are split on ';' and empty ones skipped. Each entry must split on ',' into
            // exactly two parts, or it is logged and skipped. long.Parse throws on a value that is
            // not a number.
            string[] itemss = cfg_value.Split(';');
            for (int i = 0; i < itemss.Length; i++)
            {
                // name , value
                if (itemss[i].Length == 0)
                    continue;
                string[] ss = itemss[i].Split(',');
                if (2 != ss.Length)
                {
                    LogHelper.ErrorFormat("Exp489041 Invalid cfg value '{0}'.", cfg_value);
                    continue;
                }
                string cur_pn = ss[0];
                long cur_pc = long.Parse(ss[1]);
                // Repeated names are added together, e.g. "Gold,10;Gold,5;" gives Gold 15. Without
                // clear_dic the values also add onto entries already present.
                if (cost_dic.ContainsKey(cur_pn))
                {
                    long cc = cost_dic[cur_pn];
                    cost_dic[cur_pn] = cc + cur_pc;
                }
                else
                    cost_dic.Add(cur_pn, cur_pc);
            }// ; i
        }

        public static bool VerifyConsumeIncome(long Consume, long Income, long GoldInc, long CouponInc, long BombInc)
        {
            // Net income must equal the gold value of the property increments. Example: consume
            // 100, income 190, coupon +5 gives 90 = 90, so true.
            long inc = Income - Consume;
            long my = GoldInc + CouponInc * 18 + BombInc * 200000;
            return inc == my;
        }

        /// <summary>
        /// 从角色数据转移锁定数据. 角色数据中的属性会被清零
        /// </summary>
        public static void LockPropertyForRoomBatch(DataVessel src_dv, DataVessel lock_dv)
        {
            // Id, AccountToken and Nick are copied so the lock vessel identifies the player. Gold,
            // Coupon, Bomb and PrivatePoolWater move into the lock vessel, and the source is
            // zeroed.
            CopyOneFieldImp(src_dv, lock_dv, "Id");
            CopyOneFieldImp(src_dv, lock_dv, "AccountToken");
            CopyOneFieldImp(src_dv, lock_dv, "Nick");

            LockPropertyForRoomImp(src_dv, lock_dv, "Gold");
            LockPropertyForRoomImp(src_dv, lock_dv, "Coupon");
            // AccPoint is not moved. The lock copy starts at 0 and the role keeps its own.
            lock_dv.TableFieldSetLong("role", 0, "AccPoint", 0);
            LockPropertyForRoomImp(src_dv, lock_dv, "Bomb");
            LockPropertyForRoomImp(src_dv, lock_dv, "PrivatePoolWater");
            // The pool state and goal are copied, not moved, so the source keeps its values.
            CopyOneFieldImp(src_dv, lock_dv, "PrivatePoolState");
            CopyOneFieldImp(src_dv, lock_dv, "PrivatePoolGoal");
        }

        // 结算之后，返回财富变化
        public static void UnlockPropertyForSSBatch(DataVessel src_dv, DataVessel lock_dv)
        {
            // Inverse of locking: each lock value is added back into the source and zeroed in the
            // lock. AccPoint is included, so points gathered in the lock copy return to the role.
            UnlockPropertyForSSImp(src_dv, lock_dv, "Gold");
            UnlockPropertyForSSImp(src_dv, lock_dv, "Coupon");
            UnlockPropertyForSSImp(src_dv, lock_dv, "AccPoint");
            UnlockPropertyForSSImp(src_dv, lock_dv, "Bomb");
            UnlockPropertyForSSImp(src_dv, lock_dv, "PrivatePoolWater");
            // The copy direction is reversed here: the lock vessel's pool state and goal overwrite
            // the source's.
            CopyOneFieldImp(lock_dv, src_dv, "PrivatePoolState");
            CopyOneFieldImp(lock_dv, src_dv, "PrivatePoolGoal");
        }

        public static void CopyOneFieldImp(DataVessel src_dv, DataVessel lock_dv, string col_name)
        {
            // Copies the raw XVar, so any column type works, not only longs.
            XVar src_x = src_dv.TableFieldGet("role", 0, col_name);
            lock_dv.TableFieldSet("role", 0, col_name, src_x);
        }
        public static void LockPropertyForRoomImp(DataVessel src_dv, DataVessel lock_dv, string col_name)
        {
            // clone
            long src_pro = src_dv.TableFieldGetLong("role", 0, col_name);
            // The source is zeroed and the lock adds rather than overwrites, so locking twice
            // accumulates. Example: src 500, lock 200 gives src 0, lock 700.
            src_dv.TableFieldSetLong("role", 0, col_name, 0);

            long lock_pro = lock_dv.TableFieldGetLong("role", 0, col_name);
            lock_dv.TableFieldSetLong("role", 0, col_name, (lock_pro + src_pro));
        }

        /// <summary>
        /// @Return : err code
        /// </summary>
        public static int LockPropertyForRoomImp_Partial(DataVessel src_dv, DataVessel lock_dv, string col_name, long count)
        {
            long src_pro = src_dv.TableFieldGetLong("role", 0, col_name);
            // On insufficient funds it returns 303 and changes neither vessel. Example: 300 held,
            // 500 requested gives 303. Otherwise it moves exactly count and returns 0.
            if (src_pro < count)
                return 303; // ErrCode.RechargeError_MyFundNotEnought : 账户余额不足
            src_dv.TableFieldSetLong("role", 0, col_name, src_pro - count);
            
            long lock_pro = lock_dv.TableFieldGetLong("role", 0, col_name);
            lock_dv.TableFieldSetLong("role", 0, col_name, (lock_pro + count));

            return 0;
        }

        public static void UnlockPropertyForSSImp(DataVessel src_dv, DataVessel lock_dv, string col_name)
        {
            // clone
            long lock_pro = lock_dv.TableFieldGetLong("role", 0, col_name);
            // The lock is zeroed and its amount added to the source. Example: lock 700, src 50
            // gives lock 0, src 750.
            lock_dv.TableFieldSetLong("role", 0, col_name, 0);

            long src_pro = src_dv.TableFieldGetLong("role", 0, col_name);
            src_dv.TableFieldSetLong("role", 0, col_name, (lock_pro + src_pro));
        }

        public static void MergeInRoomPropertyToAvatar(DataVessel room_data, DataVessel avatar_data)
        {
            // Room values are added into the avatar and the room vessel is not zeroed, so merging
            // twice counts the room amounts twice.
            MergeInRoomPropertyToAvatarImp(room_data, avatar_data, "Gold");
            MergeInRoomPropertyToAvatarImp(room_data, avatar_data, "Coupon");
            MergeInRoomPropertyToAvatarImp(room_data, avatar_data, "AccPoint");
            MergeInRoomPropertyToAvatarImp(room_data, avatar_data, "Bomb");
        }

        static void MergeInRoomPropertyToAvatarImp(DataVessel room_data, DataVessel avatar_data, string _fn)
        {
            long val_old = GetProperty(room_data, _fn);
            long val_new = GetProperty(avatar_data, _fn);
            SetProperty(avatar_data, _fn, val_old + val_new);
        }

        #endregion
        //========================================================================

        public ERouletteFail AllowRouletteCheck( 
            DataVessel roulette_cfg, DataVessel game_global_cfg,  bool print = false)
        {
            // Instance form using this player's role and custom data. The two config vessels are
            // passed through.
            return AllowRouletteCheckImp(roleData, customData, roulette_cfg, game_global_cfg, print);
        }

        public int GetRouletteCountPersist()
        {
            return roleData.TableFieldGetInt("role", 0, "RoulettePersist");
        }

        public int GetRouletteCountPersistMax()
        {
            return customData.VarGetInt("RoulettePersistMax", 0);
        }

        public int GetRouletteCountInDay()
        {
            return roleData.TableFieldGetInt("role", 0, "RouletteInDay");
        }

        public int GetRouletteCountInDayMax()
        {
            return customData.VarGetInt("RouletteInDayMax", 0);
        }

        public static ERouletteFail AllowRouletteCheckImp(DataVessel role_data, DataVessel custom_data, DataVessel roulette_cfg, DataVessel game_global_cfg, bool print)
        {
            // Spins are allowed while today's count is below the daily max. Otherwise the
            // persistent count is checked against its max. Both maxes default to 0, so with no
            // variables set the result is CountExhaust.
            int rulette_in_day_cur_c = role_data.TableFieldGetInt("role", 0, "RouletteInDay");
            int rulette_in_day_max_c = custom_data.VarGetInt("RouletteInDayMax", 0);
            if (rulette_in_day_cur_c < rulette_in_day_max_c)
                return ERouletteFail.Null;
            
            int rulette_persist_cur_c = role_data.TableFieldGetInt("role", 0, "RoulettePersist");
            int rulette_persist_max_c = custom_data.VarGetInt("RoulettePersistMax", 0);
            // Example: 3 of 3 used today but 1 of 2 persistent spins used gives Null, so the spin
            // is allowed.
            if (rulette_persist_cur_c < rulette_persist_max_c)
                return ERouletteFail.Null;
            return ERouletteFail.CountExhaust;
        }
        

        public int GetAccPointExchangeCountInDay()
        {
            return customData.VarGetInt("AccPointExchangeCountInDay", 0);
        }

        public static void ChangeAccPointExchangeCountInDayImp(DataVessel custom_data, int inc)
        {
            int cur_apcc = custom_data.VarGetInt("AccPointExchangeCountInDay", 0);
            // Adds inc without clamping. A negative inc decreases the count and can take it below
            // 0.
            custom_data.VarSetInt("AccPointExchangeCountInDay", cur_apcc + inc);
        }
    }
}
