using System.Text.RegularExpressions;
using Xunit;

namespace AirBattle.Tests
{
    // The shops through the player and game server programs, as a user starts them: the
    // exchange shop, its record and the mail, the points shop, the recharge and activity shops and
    // the VIP panel. A new role has 20000 gold, 500 coupons and a welcome mail.
    public class JobShopTests
    {
        static string[] Play(string account, string script, out string server, params string[] server_args)
        {
            var (output, said) = PlayRig.PlayWithServer(string.Format(PlayRig.LogIn, account) + script + "quit\n", server_args);
            server = said;
            return Regex.Split(output, "> screen\n");
        }

        // btnExchange -> an item -> its confirm -> the box's OK: the server takes 100 coupons for
        // 10000 gold, the result box says so, and the shop and then the lobby show the new balance.
        [Fact]
        public void ExchangingGoldForCouponsShowsTheResultAndTheNewBalance()
        {
            string[] screens = Play("shop1", "click btnExchange\nwait 1\nclick ShopItem\nclick Exchange_TipsPanel_OK\nscreen\nclick boxTipBtnOk\nwait 1\nscreen\n"
                + "click UIExchangeShopPanel/btnClose\nwait 1\nscreen\n", out string server);
            Assert.Contains("TipsManagerPanel(Clone)/boxTipContent \"确认使用<color=#ffa500>100</color>\n兑换<color=#ffa500>10000 gold</color>\"", screens[1]);
            Assert.Matches("exchanged goods '1' \\(10000 gold\\) for Coupon,100: order \\d+, delivered; gold 30000, coupon 400", server);
            Assert.Contains("TipsManagerPanel(Clone)/boxTipContent \"Exchange done. The goods are yours.\"", screens[2]);
            Assert.Contains("UIExchangeShopPanel(Clone)/Text_Coupon \"400\"", screens[2]);
            Assert.Contains("UIExchangeShopPanel(Clone)/Text_Gold \"30000\"", screens[2]);
            Assert.Contains("MainPanel(Clone)/txtCouponValue \"400\"", screens[3]);
        }

        // The exchange shop's rules for goods sent by post, and its record: VIP-locked goods and goods the coupons do
        // not cover are refused with a box (its button offers the recharge), an empty phone number
        // too, with nothing sent; with the phone typed twice the order goes out and the exchange
        // record lists it as pending.
        [Fact]
        public void GoodsByPostAreRefusedWithoutPhoneOrFundsAndTheRecordListsTheOrder()
        {
            string[] screens = Play("shop2", "click btnExchange\nwait 1\nclick ShopItem#5\nwait 0.3\nscreen\n"
                + "click ShopItem#3\nclick Exchange_TipsPanel_OK\nclick TipsPanel_4_Ok\nwait 0.5\nscreen\n"
                + "type InputField_name_4 Li Lei\ntype InputField_handset_1_4 13800138000\ntype InputField_handset_2_4 13800138000\nclick TipsPanel_4_Ok\nwait 1\nscreen\n"
                + "click ShopItem#4\nwait 0.3\nscreen\nclick Button_Record\nwait 1\nscreen\n", out string server);
            Assert.Contains("boxTipContent \"Needs VIP 1.\"", screens[1]);
            Assert.Contains("boxTipContent \"手机号码不正确\"", screens[2]);
            Assert.Single(Regex.Matches(server, "exchanged goods"));
            Assert.Matches("exchanged goods '6' \\(Phone card 10\\) for Coupon,300: order \\d+, to send to '13800138000'; gold 20000, coupon 200", server);
            Assert.Contains("boxTipContent \"Exchange done. The goods will be sent to you.\"", screens[3]);
            Assert.Contains("boxTipContent \"Not enough to pay for it.\"", screens[4]);
            Assert.Contains("boxTipBtnOne \"Recharge\" [button]", screens[4]);
            Assert.Contains("ExchangeRecordPanel(Clone)/recordRoot/BaseItem/itemName \"Phone card 10\"", screens[5]);
            Assert.Contains("ExchangeRecordPanel(Clone)/recordRoot/BaseItem/itemState \"Pending\"", screens[5]);
        }

        // btn_mail -> the welcome mail -> receive: the server gives its goods once, the mail
        // shows it claimed and the lobby the gold.
        [Fact]
        public void TakingTheMailGivesItsGoodsOnce()
        {
            string[] screens = Play("shop3", "click btn_mail\nwait 1\nclick itemBtn\nwait 0.3\nscreen\nclick tipsPanel_btnReceive\nwait 1\nscreen\n"
                + "click MailPanel/btnClose\nwait 1\nscreen\n", out string server);
            Assert.Contains("MailPanel(Clone)/recordRoot/BaseItem/itemState \"Claim\"", screens[1]);
            Assert.Contains("MailPanel(Clone)/tipPanelObj/tipsPanel_textJinBi \"5000\"", screens[1]);
            Assert.Contains("MailPanel(Clone)/tipPanelObj/tipsPanel_btnReceive [button]", screens[1]);
            Assert.Matches("took the mail of order \\d+: Gold,5000;Bomb,2; gold 25000, bomb 7", server);
            Assert.Contains("MailPanel(Clone)/recordRoot/BaseItem/itemState \"Claimed\"", screens[2]);
            Assert.DoesNotContain("tipsPanel_btnReceive", screens[2]);
            Assert.Contains("MainPanel(Clone)/txtGoldValue \"25000\"", screens[3]);
        }

        // btnIntegral -> the goods -> OK (the role has 100 points): 50 points and 1000 gold for
        // 5000 gold; VIP 0 has one points exchange a day, so the second try is refused with the count
        // and sends nothing.
        [Fact]
        public void ThePointsShopExchangesOnceADayAtVipZero()
        {
            string[] screens = Play("shop4", "click btnIntegral\nwait 1\nscreen\nclick Grid_Commodity/Item#2\nclick Button_Ok_2\nwait 1\nscreen\n"
                + "click boxTipBtnOne\nclick Grid_Commodity/Item#2\nwait 0.3\nscreen\n", out string server, "--new-role", "AccPoint=100");
            Assert.Contains("IntegralExchangePanel(Clone)/Grid_Commodity/Item/Button_Commodity_1/Text_Integral \"50\"", screens[1]);
            Assert.Contains("IntegralExchangePanel(Clone)/Text_Integral \"100\"", screens[1]);
            Assert.Single(Regex.Matches(server, "exchanged goods"));
            Assert.Matches("exchanged goods '9' \\(2 warheads\\) for AccPoint,50;Gold,1000: order \\d+, delivered; gold 19000, coupon 500, points 50", server);
            Assert.Contains("IntegralExchangePanel(Clone)/Text_Integral \"50\"", screens[2]);
            Assert.Contains("IntegralExchangePanel(Clone)/Text_Gold \"19000\"", screens[2]);
            Assert.Contains("boxTipContent \"Exchanges today: 1/1\"", screens[3]);
        }

        // btnGold -> a recharge, btnActivity -> a pack: the server makes each pay order, the
        // billing stand-in answers unpaid, the box says the recharge failed and no gold comes.
        [Fact]
        public void RechargeAndActivityOrdersStayUnpaid()
        {
            string[] screens = Play("shop5", "click btnGold\nwait 1\nscreen\nclick Grid_Commodity/Item#2\nwait 1\nscreen\n"
                + "click boxTipBtnOne\nclick RechargeShopPanel/Button_Back\nwait 1\nclick btnActivity\nwait 1\nclick gridGold/Item#2\nwait 1\nscreen\n", out string server);
            Assert.Contains("RechargeShopPanel(Clone)/Grid_Commodity/Item/Text_Commodity \"6元\"", screens[1]);
            Assert.Matches("ordered goods '10' \\(130000 gold\\) for 1200 cents on 'internal': order (\\d+), unpaid", server);
            Assert.Matches("billing: order \\d+ of 'internal:shop5' is not paid", server);
            Assert.Contains("boxTipContent \"Recharge failed.\"", screens[2]);
            Assert.Contains("RechargeShopPanel(Clone)/Text_Gold \"20000\"", screens[2]);
            Assert.Contains("ActivityShopPanel(Clone)/gridGold/Item/Name_Commodity \"Starter pack\"", screens[3]);
            Assert.Matches("ordered goods '11' \\(Gold pack\\) for 600 cents on 'internal'", server);
            Assert.Contains("boxTipContent \"Recharge failed.\"", screens[3]);
        }

        // btn_vip shows the VipCfg rows (the next level's privileges and rewards, the recharge
        // still needed); btnReCharge opens the recharge shop.
        [Fact]
        public void TheVipPanelShowsTheNextLevelAndOpensTheRechargeShop()
        {
            string[] screens = Play("shop6", "click btn_vip\nwait 1\nscreen\nclick btnReCharge\nwait 1\nscreen\n", out _);
            Assert.Contains("VipPanel(Clone)/txtRechargeTip \"Recharge 10 more to reach VIP 1\"", screens[1]);
            Assert.Contains("VipPanel(Clone)/txtRechargeProgress \"0/10\"", screens[1]);
            Assert.Contains("VipPanel(Clone)/vipPrivilegeRoot/PrivilegeBaseItem/Text \"Rescue gold: 2000 a time\"", screens[1]);
            Assert.Contains("VipPanel(Clone)/vipRewardRoot/RewardBaseItem/Text \"5000\"", screens[1]);
            Assert.DoesNotContain("VipPanel(Clone)", screens[2]);
            Assert.Contains("RechargeShopPanel(Clone)/Grid_Commodity/Item/Name_Commodity \"60000 gold\"", screens[2]);
        }
    }
}
