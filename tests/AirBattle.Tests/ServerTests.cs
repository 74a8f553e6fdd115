using System;
using System.Diagnostics;
using System.IO;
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
            string root = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "AirBattle.slnx"))) root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
            var tfm = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar));
            Func<string, string> dll = name => Path.Combine(root, "stubs", name, "bin", tfm.Parent.Name, tfm.Name, name + ".dll");
            using (Process server = Start(dll("GameServer"), "--login", "127.0.0.1:0", "--gate", "127.0.0.1:0"))
            {
                try
                {
                    string login = Regex.Match(server.StandardOutput.ReadLine(), "login server on (\\S+),").Groups[1].Value;
                    // the shipped Resources, with the server's login address
                    string shipped = Path.Combine(root, "008_View", "Resources"), res = Directory.CreateTempSubdirectory("player-res").FullName;
                    foreach (string f in Directory.GetFiles(shipped, "*", SearchOption.AllDirectories))
                    {
                        string to = Path.Combine(res, Path.GetRelativePath(shipped, f));
                        Directory.CreateDirectory(Path.GetDirectoryName(to));
                        File.WriteAllText(to, File.ReadAllText(f).Replace("127.0.0.1:7001", login));
                    }
                    string screen;
                    using (Process player = Start(dll("UnityPlayer"), "--resources", res, "--data", Directory.CreateTempSubdirectory("player-data").FullName))
                    {
                        player.StandardInput.Write("wait 3\ntype IntpuAccount pilot3\nclick BtnLogin\nwait 4\nscreen\nquit\n");
                        player.StandardInput.Close();
                        screen = player.StandardOutput.ReadToEnd();
                        Assert.True(player.WaitForExit(60000), "the player did not end");
                    }
                    Match entered = Regex.Match(server.StandardOutput.ReadLine() + server.StandardOutput.ReadLine(), "nick '(.*)', gold (\\d+), coupon (\\d+)");
                    Assert.Equal("pilot3", entered.Groups[1].Value);
                    Assert.Contains("MainPanel(Clone)/txtGoldValue \"" + entered.Groups[2].Value + "\"", screen);
                    Assert.Contains("MainPanel(Clone)/txtCouponValue \"" + entered.Groups[3].Value + "\"", screen);
                    Assert.Contains("MainPanel(Clone)/playerName \"pilot3\"", screen);
                    Assert.Contains("NoticePanel(Clone)/NoticeGridRoot/ItemTitleObj/TitleText \"Welcome\"", screen);
                    Assert.Contains("SignInPanel(Clone)/gridObj/gridObj_6", screen);
                }
                finally
                {
                    server.Kill();
                }
            }
        }

        static Process Start(string dll, params string[] args)
        {
            string host = Environment.ProcessPath != null && Path.GetFileNameWithoutExtension(Environment.ProcessPath) == "dotnet" ? Environment.ProcessPath : "dotnet";
            var psi = new ProcessStartInfo(host) { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false };
            psi.ArgumentList.Add(dll);
            foreach (string a in args) psi.ArgumentList.Add(a);
            Process p = Process.Start(psi);
            p.ErrorDataReceived += (s, e) => { };
            p.BeginErrorReadLine();
            return p;
        }
    }
}
