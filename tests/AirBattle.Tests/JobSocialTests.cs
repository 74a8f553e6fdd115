using System.Text.RegularExpressions;
using Xunit;

namespace AirBattle.Tests
{
    // The lobby's social jobs through the player and the game server programs: ranking, star players,
    // profile, settings, log out, notices and the shutdown hint, customer service, guides, debug keys.
    public class JobSocialTests
    {
        const string Lobby = "click SignInPanel/btnClose\nclick NoticePanel/btnBack\nwait 0.5\n";
        static readonly string[] None = new string[0];
        const string Visitor = "<Channel Value=\"visitor\" />";

        static string LogIn(string account) => string.Format(PlayRig.LogIn, account) + Lobby;

        // The parts are there, one after the other.
        static void InOrder(string text, params string[] parts)
        {
            int at = 0;
            foreach (string part in parts)
            {
                at = text.IndexOf(part, at);
                Assert.True(at >= 0, "not found in order: " + part + "\n" + text);
            }
        }

        // The screen's lines after the last "> screen".
        static string Last(string output) => output.Substring(output.LastIndexOf("> screen"));

        // The ranking (and the debug keys Z, S, K+3): btn_Star opens the ranking on its coupon tab with the
        // accounts the server knows, most first; K+3 asks for the warheads ranking into the open panel.
        [Fact]
        public void TheRankingListsTheServersAccountsMostFirst()
        {
            var (screen, server) = PlayRig.PlayWithServer(LogIn("rich") + "key Z\nwait 0.5\nkey S\nwait 2\n" + LogIn("poor")
                + "click btn_Star\nwait 1\nscreen\nkey K Alpha3\nwait 1\nscreen\nquit\n");
            Assert.Contains("gm: 'internal:rich' ran 'SetProperty 990000 50000 70000 20': gold 990000, warheads 50000, coupons 70000, VIP 3", server);
            Assert.Contains("rank: 'internal:poor' asked for the 'Coupon' ranking: 2 rows", server);
            string row = "RankingPanel(Clone)/Grid_ScorllRoot/ScrollItem/";
            string[] screens = Regex.Split(screen, "> screen\n");
            InOrder(screens[1], row + "Text_Name \"rich\"", row + "Text_Number \"70000\"", row + "Text_Ranking \"1\"",
                row + "Text_Name \"poor\"", row + "Text_Number \"500\"", row + "Text_Ranking \"2\"");
            InOrder(screens[2], row + "Text_Name \"rich\"", row + "Text_Number \"50000\"", row + "Text_Name \"poor\"", row + "Text_Number \"5\"");
        }

        // The server's star players (40, their portraits shipped beside it) come down whole and
        // btnStar2 opens the star panel; btnReplace reshuffles it.
        [Fact]
        public void TheStarPanelOpensOverTheServersStarPlayers()
        {
            var (screen, _, log) = PlayRig.PlayWithServer(LogIn("fan") + "wait 1\nclick btnStar2\nwait 0.5\nclick btnReplace\nwait 0.5\nscreen\nquit\n", None, "");
            Assert.Contains("MainPanel(Clone)/starPanelObj", Last(screen));
            Assert.DoesNotContain("The game has quit", screen);
            Assert.Equal(40, Regex.Matches(log.Substring(log.IndexOf("Got star player list")), "\\|file:///[^|]*Portraits/\\d\\.png\\|").Count);
            Assert.DoesNotContain("下载失败", log);
        }

        // The signature typed in WriteSignaturePanel is saved by the server and shown; a portrait
        // picked in CustomPlayerIconPanel becomes the role's.
        [Fact]
        public void TheProfileSignatureAndPortraitAreSavedByTheServer()
        {
            var (screen, server) = PlayRig.PlayWithServer(LogIn("poet") + "click playerIcon\nwait 0.5\nclick btnEdit\nwait 0.5\n"
                + "type inputField Born to fly\nclick btnOk\nwait 1\nscreen\nclick boxTipBtnOne\nclick btnModifyHeadIcon\nwait 0.5\nclick HeadItem\nclick BtnOk\nwait 1\nquit\n");
            Assert.Contains("TipsManagerPanel(Clone)/boxTipContent \"Saved.\"", Last(screen));
            Assert.Contains("PlayerSettingPanel(Clone)/txtAutograph \"Born to fly\"", Last(screen));
            Assert.Contains("profile: 'internal:poet' set the signature 'Born to fly'", server);
            Assert.Matches("profile: 'internal:poet' took the portrait 'file:///.*/Portraits/1.png'", server);
        }

        // The nick (its button shows on the visitor channel): an empty one is refused with a box,
        // a new one is taken and the lobby shows it.
        [Fact]
        public void AnEmptyNickIsRefusedAndANewOneShownInTheLobby()
        {
            var (screen, server, _) = PlayRig.PlayWithServer("wait 3\nclick BtnLogin\nwait 4\n" + Lobby + "click playerIcon\nwait 0.5\n"
                + "click btnModifyNickName\nwait 0.5\ntype inputField\nclick btnOk\nwait 1\nscreen\nclick boxTipBtnOne\n"
                + "click btnModifyNickName\nwait 0.5\ntype inputField Red Baron\nclick btnOk\nwait 1\nclick PlayerSettingPanel/btnClose\nwait 0.5\nscreen\nquit\n",
                None, "", "<Channel Value=\"internal\" />", Visitor);
            string refused = screen.Substring(0, screen.LastIndexOf("> screen"));
            Assert.Contains("TipsManagerPanel(Clone)/boxTipContent \"Please enter a nickname.\"", refused);
            Assert.Contains("MainPanel(Clone)/playerName \"Red Baron\"", Last(screen));
            Assert.Matches("profile: 'visitor:\\w+' was refused the nick ''", server);
            Assert.Matches("profile: 'visitor:\\w+' took the nick 'Red Baron'", server);
        }

        // The sound, music and vibration switches are kept in PlayerPrefs: the panel opened again
        // shows them off.
        [Fact]
        public void SettingsSwitchesStayOffWhenThePanelOpensAgain()
        {
            var (screen, _) = PlayRig.PlayWithServer(LogIn("quiet") + "click playerIcon\nwait 0.5\nclick btnSoundOn\nclick btnMusicOn\nclick btnShockOn\n"
                + "click PlayerSettingPanel/btnClose\nwait 0.5\nclick playerIcon\nwait 0.5\nscreen\nquit\n");
            foreach (string name in new[] { "btnSoundOff", "btnMusicOff", "btnShockOff" })
                Assert.Contains("PlayerSettingPanel(Clone)/" + name + " [button]", Last(screen));
            Assert.DoesNotContain("btnSoundOn", Last(screen));
        }

        // The first lobby entry runs guide 1 (two dialogue steps, then a finger over
        // MainPanel's Play button that opens ReadyPanel); btnLogout goes back to the login screen, and
        // the next entry, with guide 1 recorded in PlayerPrefs, brings guide 3.
        [Fact]
        public void TheGuideRunsOnceAndAfterALogOutTheNextOneComes()
        {
            var (screen, server) = PlayRig.PlayWithServer(LogIn("rookie") + "wait 1\nscreen\nclick GuidePanel/btnFrame\nwait 0.3\nclick GuidePanel/btnFrame\nwait 0.3\n"
                + "click GuidePanel/btnClickRoot/NewButton\nwait 0.5\nscreen\nclick ReadyPanel/btn_back\nclick playerIcon\nwait 0.5\nclick btnLogout\nwait 2\nscreen\n"
                + LogIn("rookie") + "wait 1\nscreen\nquit\n");
            string[] screens = Regex.Split(screen, "> screen\n");
            Assert.Contains("GuidePanel(Clone)/textDesc \"Welcome, pilot! Shoot down planes to win gold.\"", screens[1]);
            Assert.Contains("ReadyPanel(Clone)/btn_room1 [button]", screens[2]);
            Assert.DoesNotContain("GuidePanel", screens[2]);
            Assert.Contains("UILogin(Clone)/BtnLogin [button]", screens[3]);
            Assert.Contains("GuidePanel(Clone)/textDesc \"Sign in every day for rewards.\"", screens[4]);
            Assert.Equal(2, Regex.Matches(server, "'internal:rookie' is ready, in the lobby").Count);
        }

        // A shutdown the operator starts on the server's input reaches a player entering the
        // lobby: the hint shows and Play is refused; the notices stay at hand (btnNotice).
        [Fact]
        public void TheShutdownHintShowsAndBlocksPlay()
        {
            var (screen, server, _) = PlayRig.PlayWithServer(LogIn("late") + "wait 1\nclick btn_playGame\nwait 0.5\nclick btnNotice\nwait 0.5\nscreen\nquit\n", None, "shutdown 600\n");
            Assert.Matches("VitalLEDHintPanel\\(Clone\\)/VitalText \"The server stops in 5\\d\\d s. Please log in again later.\"", Last(screen));
            Assert.Contains("TipsManagerPanel(Clone)/boxTipContent \"服务器即将关服，稍后请重新登录！\"", Last(screen));
            Assert.DoesNotContain("ReadyPanel", Last(screen));
            Assert.Contains("NoticePanel(Clone)/NoticeGridRoot/ItemTitleObj/TitleText \"Reward races\"", Last(screen));
            Assert.Contains("shutdown: told 'internal:late'", server);
        }

        // btnService shows the service QQ of the server's ClientGlobal.
        [Fact]
        public void CustomerServiceShowsTheServersQQ()
        {
            var (screen, _) = PlayRig.PlayWithServer(LogIn("lost") + "click btnService\nwait 0.5\nscreen\nquit\n");
            Assert.Contains("ServiceQQPanel(Clone)/txtContent \"如有疑问请联系客服\nQQ：800100100\"", Last(screen));
        }

        // The lobby's debug keys: D sends the debug settings, I a test LED line to everyone online,
        // T the recharge sum and Z the properties (the lobby shows the new gold, coupons and VIP level).
        [Fact]
        public void TheLobbyDebugKeysReachTheServer()
        {
            var (screen, server) = PlayRig.PlayWithServer(LogIn("dev") + "key D\nwait 0.3\nkey I\nwait 0.3\nkey T\nwait 0.3\nkey Z\nwait 1\nscreen\nquit\n");
            Assert.Contains("debug: 'internal:dev' set login log True, db log True, net log True, heartbeat log True, dev mode True, client messages False; players online: 1", server);
            Assert.Contains("notify: 'Test inform 0' to 1 online", server);
            Assert.Contains("gm: 'internal:dev' ran 'test_recharge test_recharge 1000000;': recharge sum 1000000 cents", server);
            Assert.Contains("MainPanel(Clone)/txtGoldValue \"990000\"", Last(screen));
            Assert.Contains("MainPanel(Clone)/txtCouponValue \"70000\"", Last(screen));
            Assert.Contains("MainPanel(Clone)/playerVipLevel \"VIP 3\"", Last(screen));
        }
    }
}
