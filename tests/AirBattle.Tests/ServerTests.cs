using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using CyroZa;
using ElnoNia;
using GameServer;
using PWClientLogic;
using Xunit;

namespace AirBattle.Tests
{
    // The jobs that need the game server, against its stand-in (stubs/GameServer).
    [Collection("ElnoLogic")]
    public class ServerTests
    {
        // The login page's TryLogin goes through the login server and the gate to the Lobby,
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

        // The server program and the player program, as a user starts them: after the login the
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

        // A race of two through the server's battle, with 2 s and a target score of 100 (income x 0.1),
        // the members' income reported as it comes: when it ended, which board won and the state
        // the progress saw.
        static (long ms, int winner, EGameResult seen) Race(Server server, string tag, long income0, long income1)
        {
            var members = new List<Account> { server.GetAccount("internal:a" + tag, "a" + tag), server.GetAccount("internal:b" + tag, "b" + tag) };
            var settings = new DataVessel();
            settings.VarSetInt("LevelId", 1);
            settings.VarSetInt("GameRule", (int)EGameRule.RewardRace);
            settings.VarSetInt("RoomMaxPlayerCount", 2);
            settings.VarSetLong("RoomMaxDurationMS", 2000);
            settings.VarSetLong("RoomGoalScore", 100);
            AirBattleArbiter arbiter = null;
            EGameResult seen = EGameResult.None;
            arbiter = server.Get<Battle>().StartRace(members, settings, () => seen = arbiter.result);
            arbiter.StartArbiter();
            arbiter.eventReceiver.Push(new RecordEventReportConsumeIncome(0, 0, 0, 0, 0, 0, income0, EChangePropertyCause.Null, 10, "", 0));
            arbiter.eventReceiver.Push(new RecordEventReportConsumeIncome(0, 0, 1, 0, 0, 0, income1, EChangePropertyCause.Null, 10, "", 0));
            long ms = 0;
            for (; arbiter.result == EGameResult.None && ms < 10000; ms += 50) arbiter.UpdateArbiter(50);
            int winner = arbiter.winnerRoleId == members[0].RoleId ? 0 : 1;
            Assert.Equal(arbiter.GetGameBoardTrackData(winner).GetCurScore(), members[winner].Get("AccPoint"));
            return (ms, winner, seen);
        }

        // The reward race's end rule as the server runs the race through the arbiter: with no one at the target
        // the time ends it and the top scorer wins; a member at the target ends it at once and wins;
        // the members' state goes out at the end with the result in, and they keep their points.
        [Fact]
        public void ARaceEndsWhenItsTimeRunsOutOrSomeoneReachesTheTargetScore()
        {
            using (var server = new Server("127.0.0.1:0", "127.0.0.1:0"))
            {
                var (ms, winner, seen) = Race(server, "1", 300, 500);
                Assert.InRange(ms, 2000, 3000);
                Assert.Equal(1, winner);
                Assert.Equal(EGameResult.Win, seen);
                (ms, winner, seen) = Race(server, "2", 1000, 500);
                Assert.InRange(ms, 0, 1000);
                Assert.Equal(0, winner);
                Assert.Equal(EGameResult.Win, seen);
            }
        }
    }
}
