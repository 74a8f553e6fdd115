/*
 * Looks up the VipCfg row for a VIP level and returns its IntegralCommodityCount; an unknown level
 * is logged and yields 0.
 */
using CyroZa;

namespace ElnoNia
{
    public class VIPCfgUtil
    {
        public static int GetAccPointExchangeInDayMax(DataVessel vip_cfg_dv, int vip_lvl)
        {
            int outv = 0;
            int ri = vip_cfg_dv.TableRowFind("VipCfg", "VipLevel", new XVar(vip_lvl));
            if (ri < 0)
            {
                LogHelper.ErrorFormat("Exp38323596 Get vip cfg failed ! vip lvl {0},", vip_lvl);
            }
            else
            {
                outv = vip_cfg_dv.TableFieldGetInt("VipCfg", ri, "IntegralCommodityCount");
            }
            return outv;
        }
    }
}
