using System.Text.RegularExpressions;
using CyroZa;
using ElnoNia;
using PWClientLogic;
using Xunit;

namespace AirBattle.Tests
{
    // The battle jobs through the player and server programs: the battle, its settlement, the battle
    // help, the battle's debug keys, the return to a running battle, and login to settlement offline
    // (DebugConfig NoNetwork).
    public class JobBattleTests
    {
        // Logs in and takes room 1 from the lobby's ReadyPanel; the battle starts once a bet multiple is picked.
        const string ToBattle = "click btn_playGame\nwait 1\nclick btn_room1\nwait 3\nclick Magn_obj02\n";

        static string Field(string screen, string path)
        {
            return Regex.Match(screen, Regex.Escape(path) + " \"([^\"]*)\"").Groups[1].Value;
        }

        // The plane is dragged and fires, the bet multiple steps down, a warhead booms, and
        // gold and coupons change on the BattlePanel; the fire button stops the fire; the settings'
        // game over brings the settlement with the points the server gave, and its back button the
        // lobby with the gold and coupons the server kept.
        [Fact]
        public void ABattleChangesTheGoldAndItsSettlementReturnsToTheLobbyWithTheServersBooks()
        {
            var (screen, server) = PlayRig.PlayWithServer(string.Format(PlayRig.LogIn, "ace4") + ToBattle
                + "drag UIBattleOp 150 0\nclick btn_Minus\nclick btnWarHead\nclick gridBoom_0\nwait 4\nscreen\nclick btnFire\nwait 0.5\nscreen\n"
                + "click btnSetting\nwait 0.5\nclick btnGameOver\nwait 0.5\nclick boxTipBtnOk\nwait 2\nscreen\nclick btnBack4\nwait 2\nscreen\nquit\n");
            string[] screens = screen.Split("> screen\n");
            Assert.Matches("battle: 'internal:ace4' is in room \\d+, level 1, gold 20000", server);
            Assert.Contains("dragged UIBattleOp(Clone)", screen);
            Assert.Equal("10", Field(screens[1], "BattlePanel(Clone)/txtMagnification"));
            Assert.Equal("4", Field(screens[1], "BattlePanel(Clone)/txtWarHeadNum"));
            Assert.NotEqual("20000", Field(screens[1], "BattlePanel(Clone)/textGold"));
            Assert.Contains("BattlePanel(Clone)/tipsClose", screens[2]);
            Assert.DoesNotContain("BattlePanel(Clone)/tipsOpen", screens[2]);
            Match ends = Regex.Match(server, "room \\d+ ends: 'internal:ace4' keeps gold (\\d+), coupon (\\d+), points (\\d+), warheads 4");
            Assert.True(ends.Success, server);
            Assert.Equal(ends.Groups[3].Value, Field(screens[3], "BattlePanel(Clone)/textIntegral"));
            Assert.Contains("BattlePanel(Clone)/btnBack4 [button]", screens[3]);
            Assert.Equal(ends.Groups[1].Value, Field(screens[4], "MainPanel(Clone)/txtGoldValue"));
            Assert.Equal(ends.Groups[2].Value, Field(screens[4], "MainPanel(Clone)/txtCouponValue"));
            Assert.DoesNotContain("BattlePanel", screens[4]);
        }

        // Gold running out: a player whose gold no longer pays a shot is told the battle ends,
        // and its box brings the settlement; the server ends the battle.
        [Fact]
        public void WhenTheGoldRunsOutTheBattleEndsWithTheSettlement()
        {
            var (screen, server) = PlayRig.PlayWithServer(string.Format(PlayRig.LogIn, "ace8")
                + "click btn_playGame\nwait 1\nclick btn_room1\nwait 10\nscreen\nclick boxTipBtnOne\nwait 2\nscreen\nquit\n", "--new-role", "Gold=10");
            string[] screens = screen.Split("> screen\n");
            Assert.Contains("TipsManagerPanel(Clone)/boxTipContent \"Not enough gold to go on. The battle ends.\"", screens[1]);
            Assert.Matches("room \\d+ ends: 'internal:ace8' keeps gold \\d+, ", server);
            Assert.Contains("BattlePanel(Clone)/btnBack4 [button]", screens[2]);
        }

        // The battle's help button shows the help panel, whose close button closes it.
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

        // The battle's debug keys: B asks for a boom with 1-3 warheads, which the server pays in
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

        // A player who logs out of a running battle (debug key S) and logs in again as the same
        // account is back in the battle with the gold the server holds for it, and plays on.
        [Fact]
        public void LoggingInAgainReturnsToTheRunningBattleWithTheServersGold()
        {
            var (screen, server) = PlayRig.PlayWithServer(string.Format(PlayRig.LogIn, "ace25") + ToBattle
                + "wait 2\nkey S\nwait 2\ntype IntpuAccount ace25\nclick BtnLogin\nwait 6\nscreen\nclick Magn_obj02\nwait 3\nscreen\nquit\n");
            string[] screens = screen.Split("> screen\n");
            Assert.Contains("'internal:ace25' entered the game: nick 'ace25', gold 20000, coupon 500, in a battle", server);
            Match back = Regex.Match(server, "'internal:ace25' returns to room \\d+ at tick \\d+, gold (\\d+)");
            Assert.True(back.Success, server);
            Assert.Equal(back.Groups[1].Value, Field(screens[1], "BattlePanel(Clone)/textGold"));
            Assert.NotEqual(back.Groups[1].Value, Field(screens[2], "BattlePanel(Clone)/textGold"));
        }

        // Offline (DebugConfig NoNetwork 1, no server): the login is answered locally, the lobby
        // shows the local role, room 3 (the only one its gold reaches with no room rule) starts a
        // battle that the local arbiter paces, the fire button stops and starts the fire, and the
        // settings' game over brings the arbiter's result to the settlement, whose back button
        // the lobby.
        [Fact]
        public void OfflineTheLocalRoleLogsInPlaysABattleAndReturnsToTheLobby()
        {
            var (screen, log, _) = PlayRig.Play(PlayRig.Resources("<NoNetwork Value=\"0\" />", "<NoNetwork Value=\"1\" />"),
                "wait 3\nclick BtnLogin\nwait 4\nscreen\nclick btn_playGame\nwait 1\nclick btn_room3\nwait 4\nclick btnFire\nwait 1\nclick btnFire\nwait 2\nscreen\n"
                + "click btnSetting\nwait 0.5\nclick btnGameOver\nwait 0.5\nclick boxTipBtnOk\nwait 2\nscreen\nclick btnBack4\nwait 2\nscreen\nquit\n");
            string[] screens = screen.Split("> screen\n");
            Assert.Equal("Nick0", Field(screens[1], "MainPanel(Clone)/playerName"));
            Assert.Contains("BattlePanel(Clone)/tipsOpen", screens[2]);
            Assert.DoesNotContain("BattlePanel(Clone)/tipsClose", screens[2]);
            Assert.Equal("", Field(screens[2], "BattlePanel(Clone)/textIntegral"));
            Assert.Equal("0", Field(screens[3], "BattlePanel(Clone)/textIntegral"));
            Assert.Contains("MainPanel(Clone)/btn_playGame [button]", screens[4]);
            Assert.DoesNotContain("BattlePanel", screens[4]);
            Assert.DoesNotContain("Fatal Error", log);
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

    // The battle's rules inside the client logic.
    [Collection("ElnoLogic")]
    public class BattleRuleTests
    {
        class Done : AIBTNodeAction
        {
            public int Runs;
            public Done(AIBehavioursTree tree) : base(tree, null, 0) { }
            protected override AIBTResult ActionTick(long elapse_ms) { Runs++; return AIBTResult.Success; }
        }

        // An enemy unit's behaviour tree is a looping random select: each pick is one of the
        // children that evaluate (a pick past them failed the unit's tree in its first battle).
        [Fact]
        public void ARandomSelectPicksOnlyAmongItsChildren()
        {
            var tree = new AIBehavioursTree(null, new AIBTDatabase());
            var select = tree.SetRoot(new AIBTNodeControlSelect(tree, null, 0, true, AIBTNodeControlSelect.AISelectMode.Random));
            var a = new Done(tree);
            var b = new Done(tree);
            select.AddChild(a);
            select.AddChild(b);
            tree.ActivateBTTree();
            tree.SetIsRunning(true);
            for (int i = 0; i < 200; i++) tree.UpdateMS(50);
            Assert.True(a.Runs > 0 && b.Runs > 0 && a.Runs + b.Runs >= 90, a.Runs + " / " + b.Runs);
        }
    }
}
