// Stand-in for the game server's shops, from the ExchangeShop table the lobby pushes:
// ReqExchange (goods paid in coupons or points: the project's own AllowBuyCheckMixImp decides, the
// cost is taken, in-game goods are given at once and goods to send wait as a paid order form),
// ReqCreatePayOrder (recharge and activity goods: an unpaid order form, then the billing stand-in's
// answer) and ReqGetItemInMail (the goods of a mail order form, once). Every deal is an order_form
// row of the account; the client gets the role and the order forms again before the answer.
// A role's first entry brings the mail of Tables/Mail.txt.
using System;
using System.Collections.Generic;
using CyroZa;
using ElnoNia;
using JALNEDOR;

namespace GameServer
{
    public sealed class Shops : Feature
    {
        const string Shop = "ExchangeShop";
        readonly DataVessel mShop = Tables.Load(Shop);
        readonly DataVessel mVip = Tables.Load("VipCfg");
        readonly HashSet<string> mMailed = new HashSet<string>();
        ulong mLastOrderId;

        public override void Register(Server server)
        {
            server.ClientReady += acc =>
            {
                if (!mMailed.Add(acc.AT)) return;
                DataVessel mail = Tables.Load("Mail");
                for (int i = 0; i < mail.TableGetRowCount("Mail"); i++)
                    AddOrder(acc, (EOrderFormType)mail.TableFieldGetInt("Mail", i, "OrderFormType"), EOrderFormState.Paid, "", mail.TableFieldGetStr("Mail", i, "GoodsName"), mail.TableFieldGetStr("Mail", i, "GoodsDetail"), "");
            };
            server.On<ReqExchangeMessage>((acc, req) => Exchange(server, acc, req));
            server.On<ReqCreatePayOrderMessage>((acc, req) => CreatePayOrder(server, acc, req));
            server.On<ReqGetItemInMailMessage>((acc, req) => GetItemInMail(server, acc, req));
        }

        void Exchange(Server server, Account acc, ReqExchangeMessage req)
        {
            var ack = new AckExchangeMessage { AffairId = req.AffairId, TargetGoodsId = req.TargetGoodsId ?? "", OrderInfo = req.OrderInfo ?? new byte[0], GoodsName = "", ErrTextKey = "" };
            int ri = mShop.TableRowFind(Shop, "ID", new XVar(ack.TargetGoodsId));
            var type = ri < 0 ? ECommodityType.Null : (ECommodityType)mShop.TableFieldGetInt(Shop, ri, "Type");
            string tip = Refusal(acc, ri);
            if (tip == null && (type == ECommodityType.RechargeShop || type == ECommodityType.CampaignShop))
                tip = "InvalidCommId";
            if (tip == null)
                CmpBlockPlayerData.AllowBuyCheckMixImp(acc.Role, acc.Custom, mShop, mVip, ack.TargetGoodsId, out tip, new List<string>());
            if (tip.Length > 0)
            {
                ack.Error = 1;
                ack.ErrTextKey = tip;
                Server.Log("shop: '{0}' may not exchange goods '{1}': {2}", acc.AT, ack.TargetGoodsId, tip);
                server.Send(acc, ack);
                return;
            }
            string cost = mShop.TableFieldGetStr(Shop, ri, "Cost"), items = mShop.TableFieldGetStr(Shop, ri, "Items");
            ack.GoodsName = mShop.TableFieldGetStr(Shop, ri, "CommodityName");
            Change(acc, cost, -1);
            CmpBlockPlayerData.Property_CfgToArray(cost, ack.Spend);
            ack.HasDelivered = ECommodityTypeUtil.IsInGame(type);
            if (ack.HasDelivered) Change(acc, items, 1);
            if (type == ECommodityType.ACT_POINT) CmpBlockPlayerData.ChangeAccPointExchangeCountInDayImp(acc.Custom, 1);
            if (ECommodityTypeUtil.IsForWithdraw(type)) acc.Custom.VarSetInt("WithdrawCouponCountInDay", acc.Custom.VarGetInt("WithdrawCouponCountInDay", 0) + 1);
            Bought(acc, ack.TargetGoodsId, ack.GoodsName);
            var info = new DataVessel();
            if (req.OrderInfo != null) info.LoadFromBinary(req.OrderInfo);
            int row = AddOrder(acc, ack.HasDelivered ? EOrderFormType.ExchangeGameProp : EOrderFormType.ExchangeGoods, ack.HasDelivered ? EOrderFormState.Delivered : EOrderFormState.Paid, ack.TargetGoodsId, ack.GoodsName, items, cost);
            foreach (string f in new[] { "UserName", "PhoneNum", "ZipCode", "Address", "UserNotes" })
                acc.OrderForm.TableFieldSetStr(tn.order_form, row, f, info.VarGetStr(f, ""));
            ack.OrderNum = acc.OrderForm.TableFieldGetULong(tn.order_form, row, "Id");
            Server.Log("shop: '{0}' exchanged goods '{1}' ({2}) for {3}: order {4}, {5}; gold {6}, coupon {7}, points {8}", acc.AT, ack.TargetGoodsId, ack.GoodsName, cost, ack.OrderNum, ack.HasDelivered ? "delivered" : "to send to '" + info.VarGetStr("PhoneNum", "") + "'", acc.Get("Gold"), acc.Get("Coupon"), acc.Get("AccPoint"));
            Sync(server, acc);
            server.Send(acc, ack);
        }

        void CreatePayOrder(Server server, Account acc, ReqCreatePayOrderMessage req)
        {
            string id = req.CommodityId ?? "", channel = string.IsNullOrEmpty(req.Channel) ? acc.AT.Substring(0, acc.AT.IndexOf(':')) : req.Channel;
            var ack = new AckCreatePayOrderMessage { RoleId = acc.RoleId, Channel = channel, commodityId = id, errMessage = "", gameBillNo = "", tradeNo = "", payUrl = "", commodityName = "", commodityDesc = "", appid = "", mchid = "", prepayid = "", noncestr = "", timestamp = "", sign = "" };
            int ri = mShop.TableRowFind(Shop, "ID", new XVar(id));
            var type = ri < 0 ? ECommodityType.Null : (ECommodityType)mShop.TableFieldGetInt(Shop, ri, "Type");
            string tip = Refusal(acc, ri);
            EForbidExchangeReason reason;
            if (tip == null && type != ECommodityType.RechargeShop && type != ECommodityType.CampaignShop)
                tip = "InvalidCommId";
            if (tip == null && CmpBlockPlayerData.GetBuyCDHour(mShop, id, acc.Custom, out reason, false) > 0.001)
                tip = "CommodityLockedByCD";
            if (tip != null)
            {
                ack.error = 1;
                ack.errMessage = tip;
                Server.Log("shop: '{0}' may not buy goods '{1}': {2}", acc.AT, id, tip);
                server.Send(acc, ack);
                return;
            }
            string cost = mShop.TableFieldGetStr(Shop, ri, "Cost");
            var price = new Dictionary<string, long>();
            CmpBlockPlayerData.Property_CfgToDic(cost, price);
            ack.realPriceCent = ack.originPriceCent = (int)(price.ContainsKey(fn.RMB) ? price[fn.RMB] : 0);
            ack.commodityName = mShop.TableFieldGetStr(Shop, ri, "CommodityName");
            ack.commodityDesc = mShop.TableFieldGetStr(Shop, ri, "Description");
            int row = AddOrder(acc, EOrderFormType.PayMoney, EOrderFormState.Unpaid, id, ack.commodityName, mShop.TableFieldGetStr(Shop, ri, "Items"), cost);
            acc.OrderForm.TableFieldSetStr(tn.order_form, row, "SrcPlatform", channel);
            ack.gameBillNo = acc.OrderForm.TableFieldGetULong(tn.order_form, row, "Id").ToString();
            Server.Log("shop: '{0}' ordered goods '{1}' ({2}) for {3} cents on '{4}': order {5}, unpaid", acc.AT, id, ack.commodityName, ack.realPriceCent, channel, ack.gameBillNo);
            server.Send(acc, new NotifySyncOrderFormMessage { TableData = acc.OrderForm.SaveToBinary() });
            server.Send(acc, ack);
            // The billing stand-in: no payment reaches it, so the order stays unpaid.
            Server.Log("billing: order {0} of '{1}' is not paid", ack.gameBillNo, acc.AT);
            server.Send(acc, new NotifyResultOfPayMessage { error = 1, errMessage = "NotPaid", gameBillNo = ack.gameBillNo, tradeNo = "", commodityId = id, tradeStatus = (int)EOrderFormState.Unpaid });
        }

        void GetItemInMail(Server server, Account acc, ReqGetItemInMailMessage req)
        {
            var ack = new AckGetItemInMailMessage { OrderId = req.OrderId, RoleId = acc.RoleId, ErrTextKey = "", GotItemStr = "" };
            int row = -1;
            for (int i = 0; i < acc.OrderForm.TableGetRowCount(tn.order_form); i++)
                if (acc.OrderForm.TableFieldGetULong(tn.order_form, i, "Id") == req.OrderId) row = i;
            var type = row < 0 ? EOrderFormType.Null : (EOrderFormType)acc.OrderForm.TableFieldGetInt(tn.order_form, row, "OrderFormType");
            if (type != EOrderFormType.SystemGift && type != EOrderFormType.GMGift || acc.OrderForm.TableFieldGetInt(tn.order_form, row, "State") >= (int)EOrderFormState.Delivered)
            {
                ack.Error = 1;
                ack.ErrTextKey = row < 0 ? "InvalidOrder" : "MailTaken";
                Server.Log("shop: '{0}' may not take the mail of order {1}: {2}", acc.AT, req.OrderId, ack.ErrTextKey);
                server.Send(acc, ack);
                return;
            }
            ack.GotItemStr = acc.OrderForm.TableFieldGetStr(tn.order_form, row, "GoodsDetail");
            Change(acc, ack.GotItemStr, 1);
            acc.OrderForm.TableFieldSetInt(tn.order_form, row, "State", (int)EOrderFormState.Delivered);
            acc.OrderForm.TableFieldSetStr(tn.order_form, row, "DeliverTime", TimeUtil.DateTimeToDBString(DateTime.Now));
            Server.Log("shop: '{0}' took the mail of order {1}: {2}; gold {3}, bomb {4}", acc.AT, req.OrderId, ack.GotItemStr, acc.Get("Gold"), acc.Get("Bomb"));
            Sync(server, acc);
            server.Send(acc, ack);
        }

        // Why the goods of row ri may not be had (a text key), null when nothing forbids it here.
        string Refusal(Account acc, int ri)
        {
            if (ri < 0) return "InvalidCommId";
            int lvl = mShop.TableFieldGetInt(Shop, ri, "UnLockVipLevel");
            return CmpBlockPlayerData.Vip_GetLevelImp(acc.Role, mVip) < lvl ? "CommodityLockedByVipLevel" : null;
        }

        static void Change(Account acc, string items, int sign)
        {
            var dic = new Dictionary<string, long>();
            CmpBlockPlayerData.Property_CfgToDic(items, dic);
            foreach (var kv in dic) CmpBlockPlayerData.ChangeProperty(acc.Role, kv.Key, sign * kv.Value, true, false);
        }

        // The account's buy history of the goods (counts and time, which the limits and cool-downs read).
        static void Bought(Account acc, string id, string name)
        {
            DataVessel c = acc.Custom;
            int row = c.TableRowFind(tn.rmb_buy_history, "CommodityId", new XVar(id));
            if (row < 0)
            {
                row = c.TableGetRowCount(tn.rmb_buy_history);
                c.TableRowInsertEmpty(tn.rmb_buy_history, row);
                c.TableFieldSetStr(tn.rmb_buy_history, row, "CommodityId", id);
                c.TableFieldSetStr(tn.rmb_buy_history, row, "CommodityName", name);
            }
            DateTime now = DateTime.Now;
            bool today = TimeUtil.DBStringToDateTime(c.TableFieldGetStr(tn.rmb_buy_history, row, "LastBuyTime")).Date == now.Date;
            c.TableFieldSetLong(tn.rmb_buy_history, row, "BuyCount", c.TableFieldGetLong(tn.rmb_buy_history, row, "BuyCount") + 1);
            c.TableFieldSetLong(tn.rmb_buy_history, row, "BuyCountInDay", (today ? c.TableFieldGetLong(tn.rmb_buy_history, row, "BuyCountInDay") : 0) + 1);
            c.TableFieldSetStr(tn.rmb_buy_history, row, "LastBuyTime", TimeUtil.DateTimeToDBString(now));
        }

        int AddOrder(Account acc, EOrderFormType type, EOrderFormState state, string goods_id, string name, string detail, string cost)
        {
            DataVessel o = acc.OrderForm;
            int row = o.TableGetRowCount(tn.order_form);
            string now = TimeUtil.DateTimeToDBString(DateTime.Now);
            o.TableRowInsertEmpty(tn.order_form, row);
            o.TableFieldSetULong(tn.order_form, row, "Id", ++mLastOrderId);
            o.TableFieldSetInt(tn.order_form, row, "OrderFormType", (int)type);
            o.TableFieldSetULong(tn.order_form, row, "RoleId", acc.RoleId);
            o.TableFieldSetStr(tn.order_form, row, "GoodsId", goods_id);
            o.TableFieldSetStr(tn.order_form, row, "GoodsName", name);
            o.TableFieldSetStr(tn.order_form, row, "GoodsDetail", detail);
            o.TableFieldSetStr(tn.order_form, row, "Cost", cost);
            o.TableFieldSetInt(tn.order_form, row, "State", (int)state);
            o.TableFieldSetStr(tn.order_form, row, "CreateTime", now);
            if (state == EOrderFormState.Delivered) o.TableFieldSetStr(tn.order_form, row, "DeliverTime", now);
            return row;
        }

        // The role (properties and custom data) and the order forms, as the client keeps them.
        static void Sync(Server server, Account acc)
        {
            server.Send(acc, new NotifySyncPropertyMessage { RoleId = acc.RoleId, Cause = (short)ESyncAvatarDataCause.Property, AvatarData = acc.AvatarData(), InRoomData = new byte[0] });
            server.Send(acc, new NotifySyncOrderFormMessage { TableData = acc.OrderForm.SaveToBinary() });
        }
    }
}
