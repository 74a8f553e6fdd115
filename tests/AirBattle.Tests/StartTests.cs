/*
 * Drives the player program through PlayRig, from start to the login screen. Each test picks a
 * Resources folder (the shipped one or an edited copy), feeds it a script of waits, typing, clicks
 * and screen dumps, and checks the dumps, the log and the data folder. Edits are plain text
 * replacements in a Config XML file, so an edit does nothing unless the searched text appears in
 * that file.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using Xunit;

namespace AirBattle.Tests
{
    // The start through the player program itself: each test runs stubs/UnityPlayer as its own
    // process, since the game keeps its state in statics (one start per process), with a script on
    // standard input, a Resources folder and a fresh data folder.
    public class StartTests
    {
        static string Shipped { get { return PlayRig.Shipped; } }

        static (string output, string log, string data) Play(string resources, string script)
        {
            return PlayRig.Play(resources, script);
        }

        // A copy of the shipped Resources; edit(dir) changes it.
        static string Resources(Action<string> edit)
        {
            // With no (from, to) pairs, PlayRig.Resources makes an unchanged copy, which edit then
            // alters.
            string dir = PlayRig.Resources();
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
            // The data folder starts out empty, so this prefs file must have been written by this
            // run.
            Assert.True(File.Exists(Path.Combine(data, "Persistent", "PlayerPrefs.txt")));
        }

        [Fact]
        public void LoginWithNoServerFailsWithABoxAndReturnsToTheLoginScreen()
        {
            // A port nothing listens on.
            int port;
            // Binding to port 0 lets the system pick a free loopback port; the socket closes at
            // the end of the using, before the player runs.
            using (var s = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0))) port = ((IPEndPoint)s.Client.LocalEndPoint).Port;
            string res = Resources(d => Edit(d, "AppConfig", "127.0.0.1:7001", "127.0.0.1:" + port));
            var (output, _, _) = Play(res, "wait 3\ntype IntpuAccount pilot7\ntype IntputPassword secret7\nclick BtnLogin\n"
                + "wait 1\nscreen\nwait 10\nscreen\nclick boxTipBtnOne\nwait 1\nscreen\nquit\n");
            // screens[0] is the output before the first dump; screens[1] is taken 1 s after the
            // click, screens[2] 11 s after it, and screens[3] after the box's button.
            string[] screens = Regex.Split(output, "> screen\n");
            // Together with the next assert, this places the failure box later than 1 s and no
            // later than about 11 s after the click.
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
                // AppConfig_Second is a copy that differs only in its account, so the account
                // shown tells which config was read.
                File.Copy(Path.Combine(d, "Config", "AppConfig.xml"), Path.Combine(d, "Config", "AppConfig_Second.xml"));
                Edit(d, "AppConfig_Second", "dev01", "second");
            });
            Assert.Contains("IntpuAccount [input \"second\"]", Play(res, "wait 3\nscreen\nquit\n").output);

            // When no listed config exists, the start stops: the log has the error and no login
            // screen is shown.
            res = Resources(d => File.WriteAllText(Path.Combine(d, "Config", "AppConfigNameList.xml"), "<Config><Name Value='AppConfig_Missing'/></Config>"));
            var (output, log, _) = Play(res, "wait 3\nscreen\nquit\n");
            Assert.Contains("Exp939031 Invalid app-config count", log);
            Assert.DoesNotContain("UILogin", output);
        }
    }
}
