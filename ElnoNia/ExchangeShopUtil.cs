/*
 * Reads purchase rules for exchange-shop commodities from the ExchangeShop table of a DataVessel.
 * GetBuyCDHourList expands a row's semicolon-separated cooldown column into one value per allowed
 * purchase. GetBuyCDHour picks the value for the next purchase. HasEnoughRechargeSumToBuy compares
 * a paid amount in cents against the row's minimum.
 */
using JALNEDOR;
using CyroZa;
using System;
using System.Collections.Generic;

namespace ElnoNia
{
    public class ExchangeShopUtil
    {
        public const int MiniTestCommodityId = 600;

        public static void GetBuyCDHourList(DataVessel cfgdv, int cfg_ri, List<double> cd_hour_list)
        {
            cd_hour_list.Clear();

            const double BuyCDHour_Default = 16;
            long max_buy_count = cfgdv.TableFieldGetLong("ExchangeShop", cfg_ri, "MaxBuyCount");
            string id = cfgdv.TableFieldGetStr("ExchangeShop", cfg_ri, "ID");
            string cd_list = cfgdv.TableFieldGetStr("ExchangeShop", cfg_ri, "BuyCDHourList");
            // One segment per purchase is expected; for example, "0;12;24" with MaxBuyCount 3
            // yields [0, 12, 24].
            string[] seg = cd_list.Split(';');
            if (seg.Length != max_buy_count)
            {
                LogHelper.ErrorFormat("Exp39392093 Invalid cd hour count. '{0}', segcount {1} / {2}.", id, seg.Length, max_buy_count);
                // The fallback spaces purchases 16 hours apart: MaxBuyCount 3 gives [0, 16, 32].
                for (int i = 0; i < max_buy_count; i++)
                {
                    cd_hour_list.Add((double)i * BuyCDHour_Default);
                }
            }
            else
            {
                for (int i = 0; i < max_buy_count; i++)
                {
                    // double.Parse uses the current culture and throws on an empty or non-numeric
                    // segment.
                    double v = double.Parse(seg[i]);
                    cd_hour_list.Add(v);
                }
            }
        }

        /// <summary>
        /// A static scratch list used by GetBuyCDHour; every call clears and refills it.
        /// </summary>
        static List<double> mTempCDHourList = new List<double>();

        public static double GetBuyCDHour(DataVessel cfgdv, string comm_id, int cur_buy_count)
        {
            int ri = cfgdv.TableRowFind("ExchangeShop", "ID", new XVar(comm_id));
            mTempCDHourList.Clear();
            GetBuyCDHourList(cfgdv, ri, mTempCDHourList);
            // Negative counts are treated as the first purchase. With [0, 16, 32], a count of 2
            // returns 32 and a count of 3 returns -1, meaning no purchases remain.
            if (cur_buy_count < 0)
                cur_buy_count = 0;
            if (cur_buy_count >= mTempCDHourList.Count)
                return -1;
            return mTempCDHourList[cur_buy_count];
        }

        public static bool HasEnoughRechargeSumToBuy(DataVessel exchange_shop_cfg, string comm_id, long paid_cent, out long need_cent, bool print = false)
        {
            need_cent = 0;
            if (!exchange_shop_cfg.TableFind("ExchangeShop"))
            {
                if (print)
                    LogHelper.Info("Can not find table ExchangeShop");
                return false;
            }
            int ri = exchange_shop_cfg.TableRowFind("ExchangeShop", "ID", new XVar(comm_id));
            // A missing commodity reports false with need_cent left at 0.
            if (ri < 0)
                return false;
            need_cent = exchange_shop_cfg.TableFieldGetLong("ExchangeShop", ri, "MinPayCent");
            if (print)
                LogHelper.InfoFormat("Is Allow To Buy : '{0}'. cur pay cent {1} / {2}.", comm_id, paid_cent, need_cent);
            return paid_cent >= need_cent;
        }
    }
}
