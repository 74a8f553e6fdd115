using System.Text.RegularExpressions;
using Xunit;

namespace AirBattle.Tests
{
    // The battle jobs through the player and server programs: J4 battle, J5 settlement, J23 battle
    // help, the battle's debug keys (J24).
    public class JobBattleTests
    {
        // Logs in and takes room 1 from the lobby's ReadyPanel; the battle starts once a bet multiple is picked.
        const string ToBattle = "click btn_playGame\nwait 1\nclick btn_room1\nwait 3\nclick Magn_obj02\n";

        static string Field(string screen, string path)
        {
            return Regex.Match(screen, Regex.Escape(path) + " \"([^\"]*)\"").Groups[1].Value;
        }

        // J4 + J5: the plane is dragged and fires, gold and coupons change on the BattlePanel; the
        // settings' game over brings the settlement with the points the server gave, and its back
        // button the lobby with the gold the server kept.
        [Fact]
        public void ABattleChangesTheGoldAndItsSettlementReturnsToTheLobbyWithTheServersBooks()
        {
            var (screen, server) = PlayRig.PlayWithServer(string.Format(PlayRig.LogIn, "ace4") + ToBattle
                + "drag UIBattleOp 150 0\nwait 5\nscreen\nclick btnSetting\nwait 0.5\nclick btnGameOver\nwait 0.5\nclick boxTipBtnOk\nwait 2\nscreen\nclick btnBack4\nwait 2\nscreen\nquit\n");
            string[] screens = screen.Split("> screen\n");
            Assert.Matches("battle: 'internal:ace4' is in room \\d+, level 1, gold 20000", server);
            Assert.Contains("dragged UIBattleOp(Clone)", screen);
            Assert.Equal("20", Field(screens[1], "BattlePanel(Clone)/txtMagnification"));
            Assert.NotEqual("20000", Field(screens[1], "BattlePanel(Clone)/textGold"));
            Match ends = Regex.Match(server, "room \\d+ ends: 'internal:ace4' keeps gold (\\d+), coupon (\\d+), points (\\d+)");
            Assert.True(ends.Success, server);
            Assert.Equal(ends.Groups[3].Value, Field(screens[2], "BattlePanel(Clone)/textIntegral"));
            Assert.Contains("BattlePanel(Clone)/btnBack4 [button]", screens[2]);
            Assert.Equal(ends.Groups[1].Value, Field(screens[3], "MainPanel(Clone)/txtGoldValue"));
            Assert.Equal(ends.Groups[2].Value, Field(screens[3], "MainPanel(Clone)/txtCouponValue"));
            Assert.DoesNotContain("BattlePanel", screens[3]);
        }

        // J23: the battle's help button shows the help panel, whose close button closes it.
        [Fact]
        public void TheBattleHelpOpensAndCloses()
        {
            var (screen, _) = PlayRig.PlayWithServer(string.Format(PlayRig.LogIn, "ace5") + ToBattle
                + "click btnHelp\nwait 0.5\nscreen\nclick btnColoe\nwait 0.5\nscreen\nquit\n");
            string[] screens = screen.Split("> screen\n");
            Assert.Contains("BattleHelpPanel(Clone)/btnColoe [button]", screens[1]);
            Assert.DoesNotContain("BattleHelpPanel", screens[2]);
            Assert.Contains("BattlePanel(Clone)/btnHelp [button]", screens[2]);
        }

        // J24, the battle's debug keys: B asks for a boom with 1-3 warheads, which the server pays in
        // gold; R resets the role's custom data by a GM command; S logs out to the login screen.
        [Fact]
        public void TheBattlesDebugKeysBoomResetAndLogOut()
        {
            var (screen, server) = PlayRig.PlayWithServer(string.Format(PlayRig.LogIn, "ace6") + ToBattle
                + "wait 1\nkey B\nwait 2\nscreen\nkey R\nwait 1\nkey S\nwait 2\nscreen\nquit\n");
            string[] screens = screen.Split("> screen\n");
            int warheads = int.Parse(Field(screens[1], "BattlePanel(Clone)/txtWarHeadNum"));
            Assert.InRange(warheads, 2, 4);
            Assert.Contains("gm: 'internal:ace6' ran 'ResetCustomData': custom data reset", server);
            Assert.Contains("UILogin(Clone)/BtnLogin [button]", screens[2]);
        }

        // The ReadyPanel keeps a player out of a room his gold does not reach: a box says so and the
        // server is never asked.
        [Fact]
        public void ARoomTheGoldDoesNotReachIsRefusedWithABox()
        {
            var (screen, server) = PlayRig.PlayWithServer(string.Format(PlayRig.LogIn, "ace7") + "click btn_playGame\nwait 1\nclick btn_room3\nwait 1\nscreen\nquit\n");
            Assert.Contains("TipsManagerPanel(Clone)/boxTipContent \"Not enough gold for this room.\"", screen);
            Assert.DoesNotContain("battle:", server);
        }
    }
}
