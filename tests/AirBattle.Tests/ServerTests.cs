using System;
using System.Text.RegularExpressions;
using GameServer;
using PWClientLogic;
using Xunit;

namespace AirBattle.Tests
{
    // The jobs that need the game server, against its stand-in (stubs/GameServer).
    [Collection("ElnoLogic")]
    public class ServerTests
    {
        // J2: the login page's TryLogin goes through the login server and the gate to the Lobby,
        // with the role the server keeps for the account as the current player.
        [Fact]
        public void LoginReachesTheLobbyWithTheServersRole()
        {
            using (var rig = new ClientRig())
            using (var server = new Server("127.0.0.1:0", "127.0.0.1:0"))
            {
                rig.Logic.SetMyLoginAddress(server.LoginAddress);
                rig.LogInToLobby();
                Account acc = server.Accounts["internal:pilot"];
                Assert.Equal(LogicStageLobby.StateId, rig.Stage);
                Assert.Equal(acc.RoleId, rig.Logic.curRoleId);
                Assert.Equal("pilot", rig.Logic.curNick);
                Assert.Equal(acc.Get("Gold"), rig.Logic.GetGold());
                Assert.Equal(acc.Get("Coupon"), rig.Logic.GetCoupon());
            }
        }

        // J3: the server program and the player program, as a user starts them: after the login the
        // lobby's MainPanel shows the gold, coupon and nick the server sent, beside the notices and
        // the sign-in popup that its config pushes fill.
        [Fact]
        public void TheLobbyHomeShowsTheServersGoldCouponAndNick()
        {
            var (screen, server) = PlayRig.PlayWithServer(string.Format(PlayRig.LogIn, "pilot3") + "screen\nquit\n");
            Match entered = Regex.Match(server, "nick '(.*)', gold (\\d+), coupon (\\d+)");
            Assert.Equal("pilot3", entered.Groups[1].Value);
            Assert.Contains("MainPanel(Clone)/txtGoldValue \"" + entered.Groups[2].Value + "\"", screen);
            Assert.Contains("MainPanel(Clone)/txtCouponValue \"" + entered.Groups[3].Value + "\"", screen);
            Assert.Contains("MainPanel(Clone)/playerName \"pilot3\"", screen);
            Assert.Contains("NoticePanel(Clone)/NoticeGridRoot/ItemTitleObj/TitleText \"Welcome\"", screen);
            Assert.Contains("SignInPanel(Clone)/gridObj/gridObj_6", screen);
        }
    }
}
