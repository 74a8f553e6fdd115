using System.Text.RegularExpressions;
using Xunit;

namespace AirBattle.Tests
{
    // Daily sign-in, rescue gold, prize wheel: the programs as a user runs them.
    public class JobRewardTests
    {
        // The lobby's sign-in popup, first day: the server grants the day's gold, the reward shows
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

        // With little gold the lobby pops RescuePanel; its btnOk brings the VIP level's rescue gold,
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

        // MainPanel btn_zhuanpan, then btn1: the wheel spins to the slot the server drew and the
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
    }
}
