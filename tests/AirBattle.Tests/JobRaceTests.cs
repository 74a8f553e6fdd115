using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

namespace AirBattle.Tests
{
    // The reward race: MatchPanel's create, join by number, start, the race and its settlement,
    // and quit, against the game server's stand-in (its first room is number 100001).
    public class JobRaceTests
    {
        // Lobby -> MatchPanel -> its first page.
        const string ToMatch = "click btnMatch\nwait 1\nclick Button_1\nwait 0.5\n";
        // The create page with its defaults (coupons, 2 players, 1 minute, 1000 points) and the
        // rewards by rank, 30 and 20 coupons -> the room.
        const string Create = "click Button_Establish\nwait 0.5\nclick ButtonGroup_Number_0\n"
            + "type Group_RewardObj/Group_RewardObj_0/InputField 30\ntype Group_RewardObj/Group_RewardObj_1/InputField 20\n"
            + "click MatchPanel/Establish\nwait 1\n";
        // The race runs out (1 minute at most): the settlement, and its OK -> the lobby.
        const string ToEnd = "wait 68\nscreen\nclick Button_Ok\nwait 3\nscreen\nquit\n";

        static string Keypad(string number)
        {
            string s = "click Button_Join\nwait 0.5\n";
            foreach (char c in number) s += "click ButtonGroup/ButtonGroup_" + c + "\n";
            return s + "wait 1\n";
        }

        // Two players against one game server, the second starting 3 s after the first: their
        // screens, the second's log and what the server printed.
        static (string first, string second, string secondLog, string server) PlayTwo(string first, string second)
        {
            var (two, server) = PlayRig.WithServer(new string[0], "", new string[0], res =>
            {
                var one = Task.Run(() => PlayRig.Play(res, first));
                var other = Task.Run(() => PlayRig.Play(res, "wait 3\n" + second));
                Task.WaitAll(one, other);
                return (one.Result.output, other.Result.output, other.Result.log);
            });
            return (two.Item1, two.Item2, two.Item3, server);
        }

        // The owner creates a room and sees its number, length and target with the start
        // button; a second player types that number, enters the same room and waits; the owner
        // starts the race and the room's state (InBattle, both players) reaches the other member;
        // both play it until the arbiter ends it, and both see the settlement with the ranks and
        // scores the server sent, and its OK brings the lobby.
        [Fact]
        public void ARaceRoomIsCreatedJoinedByItsNumberAndRunToItsSettlement()
        {
            var (ownerRun, joinerRun, joinerLog, server) = PlayTwo(
                string.Format(PlayRig.LogIn, "owner") + ToMatch + Create + "screen\nwait 6\nclick KAISH\n" + ToEnd,
                string.Format(PlayRig.LogIn, "joiner") + ToMatch + Keypad("100001") + "screen\nwait 6\n" + ToEnd);
            string[] owner = ownerRun.Split("> screen\n"), joiner = joinerRun.Split("> screen\n");
            foreach (string screen in new[] { owner[1], joiner[1] })
            {
                Assert.Contains("MatchPanel(Clone)/roomNumber \"房间号：100001\"", screen);
                Assert.Contains("MatchPanel(Clone)/playerTime4 \"比赛时长：1分钟\"", screen);
                Assert.Contains("MatchPanel(Clone)/palyerFractin4 \"目标分数：1000\"", screen);
            }
            Assert.Contains("MatchPanel(Clone)/KAISH [button]", owner[1]);
            Assert.DoesNotContain("MatchPanel(Clone)/Text_Wait", owner[1]);
            Assert.Contains("MatchPanel(Clone)/Text_Wait", joiner[1]);
            Assert.DoesNotContain("MatchPanel(Clone)/KAISH", joiner[1]);
            Assert.Contains("'internal:owner' created room 100001: type '0', 2 players, 60000 ms, bet 100, target 1000, rewards [Coupon,30 Coupon,20]", server);
            Assert.Contains("'internal:joiner' joins room 100001: 2 of 2 players", server);
            Assert.Contains("'internal:owner' StartBattle room 100001: InBattle, 2 players", server);
            Assert.Matches("state InBattle, RRRoom data:(.*\\n)*?.*10001\\|owner\\|\\|0\\|True\\|\\n.*10002\\|joiner\\|\\|0\\|False\\|", joinerLog);
            Match ends = Regex.Match(server, "room 100001 ends: 1\\. 'internal:(\\w+)' (\\d+), 2\\. 'internal:(\\w+)' (\\d+)");
            Assert.True(ends.Success, server);
            foreach (string[] screens in new[] { owner, joiner })
            {
                Assert.Contains("MatchBattlePanel(Clone)/SettlementPanel", screens[2]);
                Assert.Contains("RewardInfoGrid_0/Image_Ranking \"1\"", screens[2]);
                Assert.Contains("RewardInfoGrid_0/Text_SettlementName \"" + ends.Groups[1].Value + "\"", screens[2]);
                Assert.Contains("RewardInfoGrid_0/Text_Number \"x30\"", screens[2]);
                Assert.Contains("RewardInfoGrid_1/Text_SettlementName \"" + ends.Groups[3].Value + "\"", screens[2]);
                Assert.Contains("PlayerInfoGrid_0/Text_Score \"" + ends.Groups[2].Value + "\"", screens[2]);
                Assert.Contains("PlayerInfoGrid_1/Text_Score \"" + ends.Groups[4].Value + "\"", screens[2]);
                Assert.Contains("MainPanel(Clone)/btnMatch", screens[3]);
                Assert.DoesNotContain("MatchBattlePanel", screens[3]);
            }
        }

        // A number no room has is refused with the server's text and the number in a box; after a
        // create, the room's back button quits it: the room page closes and the room is gone.
        [Fact]
        public void AnUnknownNumberIsRefusedAndQuittingClosesTheRoom()
        {
            var (screen, server) = PlayRig.PlayWithServer(string.Format(PlayRig.LogIn, "solo") + ToMatch + Keypad("123456")
                + "screen\nclick Button_Back5\n" + Create + "click Button_Back4\nwait 1\nscreen\nquit\n");
            Assert.Contains("boxTipContent \"No reward race room has the number 123456.\"", screen);
            Assert.Contains("'internal:solo' joins room 123456: RewardRaceNoRoom", server);
            Assert.Contains("'internal:solo' created room 100001", server);
            Assert.Contains("'internal:solo' Quit room 100001: Closed, 0 players", server);
            string after = screen.Substring(screen.LastIndexOf("> screen"));
            Assert.DoesNotContain("MatchPanel(Clone)/MatchPanel_4", after);
            Assert.Contains("MatchPanel(Clone)/MatchPanel_2", after);
        }
    }
}
