using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using Xunit;

namespace AirBattle.Tests
{
    // The start (J1) through the player program itself: each test runs stubs/UnityPlayer as its own
    // process, since the game keeps its state in statics (one start per process), with a script on
    // standard input, a Resources folder and a fresh data folder.
    public class StartTests
    {
        static readonly string Root = FindRoot();
        static readonly string Shipped = Path.Combine(Root, "008_View", "Resources");

        static string FindRoot()
        {
            string d = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(d, "AirBattle.slnx"))) d = Path.GetDirectoryName(d.TrimEnd(Path.DirectorySeparatorChar));
            return d;
        }

        // Runs the player; returns its standard output and error.
        static (string output, string log, string data) Play(string resources, string script)
        {
            // The player is built beside the tests, in the same configuration (bin/<config>/<tfm>/).
            var tfmDir = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar));
            string dll = Path.Combine(Root, "stubs", "UnityPlayer", "bin", tfmDir.Parent.Name, tfmDir.Name, "UnityPlayer.dll");
            string data = Directory.CreateTempSubdirectory("player-data").FullName;
            string host = Environment.ProcessPath != null && Path.GetFileNameWithoutExtension(Environment.ProcessPath) == "dotnet" ? Environment.ProcessPath : "dotnet";
            var psi = new ProcessStartInfo(host) { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false };
            foreach (string a in new[] { dll, "--resources", resources, "--data", data }) psi.ArgumentList.Add(a);
            using var p = Process.Start(psi);
            var err = p.StandardError.ReadToEndAsync();
            p.StandardInput.Write(script);
            p.StandardInput.Close();
            string output = p.StandardOutput.ReadToEnd();
            Assert.True(p.WaitForExit(60000), "the player did not end");
            return (output, err.Result, data);
        }

        // A copy of the shipped Resources; edit(dir) changes it.
        static string Resources(Action<string> edit)
        {
            string dir = Directory.CreateTempSubdirectory("player-res").FullName;
            foreach (string f in Directory.GetFiles(Shipped, "*", SearchOption.AllDirectories))
            {
                string to = Path.Combine(dir, Path.GetRelativePath(Shipped, f));
                Directory.CreateDirectory(Path.GetDirectoryName(to));
                File.Copy(f, to);
            }
            edit(dir);
            return dir;
        }

        static void Edit(string dir, string file, string from, string to)
        {
            string path = Path.Combine(dir, "Config", file + ".xml");
            File.WriteAllText(path, File.ReadAllText(path).Replace(from, to));
        }

        [Fact]
        public void StartShowsTheLoginScreenWithVersionAndDevAccount()
        {
            var (output, _, data) = Play(Shipped, "wait 3\nscreen\nquit\n");
            Assert.Contains("UILogin(Clone)/Version \"1.0.0   #1\"", output);
            Assert.Contains("UILogin(Clone)/AreaForInput/IntpuAccount [input \"dev01\"]", output);
            Assert.Contains("UILogin(Clone)/AreaForInput/IntputPassword [input \"123456\"]", output);
            Assert.True(File.Exists(Path.Combine(data, "Persistent", "PlayerPrefs.txt")));
        }

        [Fact]
        public void LoginWithNoServerFailsWithABoxAndReturnsToTheLoginScreen()
        {
            // A port nothing listens on.
            int port;
            using (var s = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0))) port = ((IPEndPoint)s.Client.LocalEndPoint).Port;
            string res = Resources(d => Edit(d, "AppConfig", "127.0.0.1:7001", "127.0.0.1:" + port));
            var (output, _, _) = Play(res, "wait 3\ntype IntpuAccount pilot7\ntype IntputPassword secret7\nclick BtnLogin\n"
                + "wait 1\nscreen\nwait 10\nscreen\nclick boxTipBtnOne\nwait 1\nscreen\nquit\n");
            string[] screens = Regex.Split(output, "> screen\n");
            Assert.DoesNotContain("Login failed", screens[1]);
            Assert.Contains("Login failed. Please try again.", screens[2]);
            // the box's button goes back to the start: a new login screen, filled anew
            Assert.Contains("UILogin(Clone)/AreaForInput/IntpuAccount [input \"dev01\"]", screens[3]);
        }

        [Fact]
        public void AppConfigNameListFallsThroughToTheFirstConfigThatExists()
        {
            string res = Resources(d =>
            {
                File.WriteAllText(Path.Combine(d, "Config", "AppConfigNameList.xml"),
                    "<Config><Name Value='AppConfig_Missing'/><Name Value='AppConfig_Second'/><Name Value='AppConfig'/></Config>");
                File.Copy(Path.Combine(d, "Config", "AppConfig.xml"), Path.Combine(d, "Config", "AppConfig_Second.xml"));
                Edit(d, "AppConfig_Second", "dev01", "second");
            });
            Assert.Contains("IntpuAccount [input \"second\"]", Play(res, "wait 3\nscreen\nquit\n").output);

            res = Resources(d => File.WriteAllText(Path.Combine(d, "Config", "AppConfigNameList.xml"), "<Config><Name Value='AppConfig_Missing'/></Config>"));
            var (output, log, _) = Play(res, "wait 3\nscreen\nquit\n");
            Assert.Contains("Exp939031 Invalid app-config count", log);
            Assert.DoesNotContain("UILogin", output);
        }
    }
}
