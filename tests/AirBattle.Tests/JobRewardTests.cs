using System;
using System.Linq;
using System.Text.RegularExpressions;
using ElnoNia;
using GameServer;
using JALNEDOR;
using Xunit;

namespace AirBattle.Tests
{
    // J6 daily sign-in, J7 rescue gold, J8 prize wheel: the programs as a user runs them, then the
    // server's rules they rest on, against a client logic that logs in to it.
    [Collection("ElnoLogic")]
    public class JobRewardTests
    {
        // J6: the lobby's sign-in popup, first day: the server grants the day's gold, the reward shows
        // and MainPanel has the new gold; a second sign-in that day (debug key N) is refused.
        [Fact]
        public void SignInGrantsTheFirstDayOnceADay()
        {
            var (screen, server) = PlayRig.PlayWithServer(string.Format(PlayRig.LogIn, "pilot6") + "click gridObj_0\nwait 1\nscreen\nkey N\nwait 1\nscreen\nquit\n");
            Assert.Contains("signed in day 1: Gold,1000, gold 21000", server);
            Assert.Contains("refused (SignInDailyTaken)", server);
            Assert.Contains("SignInPanel(Clone)/textDesc \"1000\"", screen);
            Assert.Contains("SignInPanel(Clone)/gridObj/gridObj_0/gridObj_0_1", screen);
            Assert.Equal(2, Regex.Matches(screen, "MainPanel\\(Clone\\)/txtGoldValue \"21000\"").Count);
        }

        // J7: with little gold the lobby pops RescuePanel; its btnOk brings the VIP level's rescue gold,
        // and with that gold MainPanel's btnRescue says there is too much for another.
        [Fact]
        public void RescueGoldComesWhenTheGoldIsLow()
        {
            var (screen, server) = PlayRig.PlayWithServer(string.Format(PlayRig.LogIn, "pilot7") + "click btnOk\nwait 1\nclick btnRescue\nwait 1\nscreen\nquit\n", "--new-role", "Gold=500");
            Assert.Contains("clicked RescuePanel(Clone)/btnOk", screen);
            Assert.Contains("rescue: 'internal:pilot7' got 1000 gold (1/4 today), gold 1500", server);
            Assert.Contains("MainPanel(Clone)/txtGoldValue \"1500\"", screen);
            Assert.Contains("context \"You have too much gold for rescue gold.\"", screen);
        }

        // J8: MainPanel btn_zhuanpan, then btn1: the wheel spins to the slot the server drew and the
        // reward popup names that slot's prize; one spin of the day is gone.
        [Fact]
        public void ThePrizeWheelSpinsToTheServersSlot()
        {
            var (screen, server) = PlayRig.PlayWithServer(string.Format(PlayRig.LogIn, "pilot8") + "click btnClose2\nclick btn_zhuanpan\nclick btn1\nwait 4\nscreen\nquit\n");
            string slot = Regex.Match(server, "roulette: 'internal:pilot8' hit slot (\\d+): .* \\(RouletteInDay 1\\)").Groups[1].Value;
            string name = Regex.Match(screen, "imageZhuanPan_" + slot + "/imageZhuanPan_" + slot + "_0 \"(.+)\"").Groups[1].Value;
            Assert.NotEqual("", name);
            Assert.Contains("uiRewardPanelComBind/rewardItemObj/IconImage/Text \"" + name + "\"", screen);
            Assert.Contains("ZhuanPanPanel(Clone)/textChance \"Spins left: 2\"", screen);
        }

        static object[] Ask(ClientRig rig, EGameEvent ack, Action req)
        {
            int before = rig.Events.Count;
            req();
            rig.Until(() => rig.Events.Skip(before).Any(e => e.Key == (int)ack));
            return rig.LastEvent(ack);
        }

        static Account LogIn(ClientRig rig, Server server)
        {
            Account acc = server.GetAccount("internal:pilot", "pilot");
            rig.Logic.SetMyLoginAddress(server.LoginAddress);
            rig.LogInToLobby();
            return acc;
        }

        // The day granted is the SignInDaily row at the days signed so far; the same day twice and a
        // day past the table are refused, and nothing is granted then.
        [Fact]
        public void SignInFollowsTheDaysOfTheTable()
        {
            using (var rig = new ClientRig())
            using (var server = new Server("127.0.0.1:0", "127.0.0.1:0"))
            {
                Account acc = LogIn(rig, server);
                acc.Custom.VarSetInt("ContinuousSignInCount", 2);
                object[] ack = Ask(rig, EGameEvent.ShowSignInDailyResult, rig.Logic.ReqSignInDaily);
                Assert.Equal(0, ack[0]);
                Assert.Equal(new long[] { 0, 20, 0, 0, 0 }, ack[2]);
                Assert.Equal(520, rig.Logic.GetCoupon());
                Assert.Equal(3, rig.Logic.cmpPlayerData.customData.VarGetInt("ContinuousSignInCount"));
                Assert.Equal(1, Ask(rig, EGameEvent.ShowSignInDailyResult, rig.Logic.ReqSignInDaily)[0]);
                acc.Custom.VarSetInt("ContinuousSignInCount", 7);
                acc.Custom.VarSetStr("LastContinuousSignInTime", TimeUtil.DateTimeToDBString(DateTime.Now.AddDays(-1)));
                Assert.Equal("SignInDailyDone", Ask(rig, EGameEvent.ShowSignInDailyResult, rig.Logic.ReqSignInDaily)[1]);
                Assert.Equal(520, acc.Get("Coupon"));
            }
        }

        // Rescue gold: refused at MaxGoldToRescue gold or more and past the day's count; the amount is
        // the RescueNumber of the role's VIP level (by its recharge sum).
        [Fact]
        public void RescueGoldFollowsTheGoldLimitTheDailyCountAndTheVipLevel()
        {
            using (var rig = new ClientRig())
            using (var server = new Server("127.0.0.1:0", "127.0.0.1:0"))
            {
                Account acc = LogIn(rig, server);
                acc.Role.TableFieldSetLong("role", 0, "Gold", 1000);
                Assert.Equal(new object[] { 1, 0L, 0, 4 }, Ask(rig, EGameEvent.GotRescueGold, rig.Logic.ReqRescueGold));
                acc.Role.TableFieldSetLong("role", 0, "Gold", 999);
                acc.Role.TableFieldSetLong("role", 0, "RechargeSum", 10000);
                acc.Custom.VarSetInt("GetRescueGoldMaxCount", 1);
                Assert.Equal(new object[] { 0, 3000L, 1, 1 }, Ask(rig, EGameEvent.GotRescueGold, rig.Logic.ReqRescueGold));
                Assert.Equal(3999, rig.Logic.GetGold());
                acc.Role.TableFieldSetLong("role", 0, "Gold", 0);
                Assert.Equal(new object[] { 1, 0L, 1, 1 }, Ask(rig, EGameEvent.GotRescueGold, rig.Logic.ReqRescueGold));
                Assert.Equal(0, acc.Get("Gold"));
            }
        }

        // The wheel: each spin pays the items of the slot drawn, counts in RouletteInDay, then in
        // RoulettePersist, then is refused; the draws follow the Roulette table's weights.
        [Fact]
        public void TheWheelPaysTheDrawnSlotCountsTheSpinsAndFollowsTheWeights()
        {
            using (var rig = new ClientRig())
            using (var server = new Server("127.0.0.1:0", "127.0.0.1:0"))
            {
                Account acc = LogIn(rig, server);
                acc.Custom.VarSetInt("RouletteInDayMax", 1);
                acc.Custom.VarSetInt("RoulettePersistMax", 200);
                var hits = new int[12];
                for (int spin = 1; spin <= 201; spin++)
                {
                    long gold = acc.Get("Gold"), coupon = acc.Get("Coupon"), bomb = acc.Get("Bomb");
                    var ack = (AckRouletteMessage)Ask(rig, EGameEvent.GotAckRoulette, rig.Logic.ReqRoulette)[0];
                    Assert.Equal(0, ack.Error);
                    hits[ack.HitIndex]++;
                    var won = new long[5];
                    CmpBlockPlayerData.Property_CfgToArray(ack.GetItem, won);
                    Assert.Equal(new[] { gold + won[0], coupon + won[1], bomb + won[3] }, new[] { acc.Get("Gold"), acc.Get("Coupon"), acc.Get("Bomb") });
                }
                Assert.Equal(1, rig.Logic.cmpPlayerData.GetRouletteCountInDay());
                Assert.Equal(200, rig.Logic.cmpPlayerData.GetRouletteCountPersist());
                Assert.Equal((int)ERouletteFail.CountExhaust, ((AckRouletteMessage)Ask(rig, EGameEvent.GotAckRoulette, rig.Logic.ReqRoulette)[0]).Error);
                // slot 6 weighs 30, slot 11 weighs 2 (of 147).
                Assert.True(hits[6] > 3 * hits[11] + 10, string.Join(",", hits));
            }
        }
    }
}
