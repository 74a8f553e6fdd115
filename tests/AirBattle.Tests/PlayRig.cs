using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace AirBattle.Tests
{
    // The programs as a user starts them: the player (stubs/UnityPlayer) with a script on its
    // standard input, and the game server (stubs/GameServer). The game keeps its state in statics,
    // so each run is a process of its own.
    public static class PlayRig
    {
        public static readonly string Root = FindRoot();
        public static readonly string Shipped = Path.Combine(Root, "View", "Resources");
        // Logs in a new account through the login page and lets the lobby come up.
        public const string LogIn = "wait 3\ntype IntpuAccount {0}\nclick BtnLogin\nwait 4\n";

        static string FindRoot()
        {
            string d = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(d, "AirBattle.slnx"))) d = Path.GetDirectoryName(d.TrimEnd(Path.DirectorySeparatorChar));
            return d;
        }

        // The programs are built beside the tests, in the same configuration (bin/<config>/<tfm>/).
        static string Dll(string name)
        {
            var tfm = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar));
            return Path.Combine(Root, "stubs", name, "bin", tfm.Parent.Name, tfm.Name, name + ".dll");
        }

        static Process Start(string name, params string[] args)
        {
            string host = Environment.ProcessPath != null && Path.GetFileNameWithoutExtension(Environment.ProcessPath) == "dotnet" ? Environment.ProcessPath : "dotnet";
            var psi = new ProcessStartInfo(host) { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false };
            psi.ArgumentList.Add(Dll(name));
            foreach (string a in args) psi.ArgumentList.Add(a);
            return Process.Start(psi);
        }

        // A copy of the shipped Resources with each (from, to) replaced in every file.
        public static string Resources(params string[] replace)
        {
            string dir = Directory.CreateTempSubdirectory("player-res").FullName;
            foreach (string f in Directory.GetFiles(Shipped, "*", SearchOption.AllDirectories))
            {
                string to = Path.Combine(dir, Path.GetRelativePath(Shipped, f));
                Directory.CreateDirectory(Path.GetDirectoryName(to));
                string text = File.ReadAllText(f);
                for (int i = 0; i + 1 < replace.Length; i += 2) text = text.Replace(replace[i], replace[i + 1]);
                File.WriteAllText(to, text);
            }
            return dir;
        }

        // Runs the player to the end of the script: its standard output, its log and its data folder.
        public static (string output, string log, string data) Play(string resources, string script)
        {
            string data = Directory.CreateTempSubdirectory("player-data").FullName;
            using (Process p = Start("UnityPlayer", "--resources", resources, "--data", data))
            {
                var err = p.StandardError.ReadToEndAsync();
                p.StandardInput.Write(script);
                p.StandardInput.Close();
                string output = p.StandardOutput.ReadToEnd();
                Assert.True(p.WaitForExit(60000), "the player did not end");
                return (output, err.Result, data);
            }
        }

        // Runs the player against a game server of its own (started with server_args too): the
        // player's output and what the server printed.
        public static (string output, string server) PlayWithServer(string script, params string[] server_args)
        {
            var (output, server, _) = PlayWithServer(script, server_args, "");
            return (output, server);
        }

        // The same, with lines for the server's standard input (its operator commands) and (from, to)
        // replacements in the player's Resources; the player's log too.
        public static (string output, string server, string log) PlayWithServer(string script, string[] server_args, string serverInput, params string[] replace)
        {
            var ((output, log, _), server) = WithServer(server_args, serverInput, replace, res => Play(res, script));
            return (output, server, log);
        }

        // Runs play(resources) while a game server of its own runs, the Resources pointing at it:
        // what play returned and what the server printed.
        public static (T result, string server) WithServer<T>(string[] server_args, string serverInput, string[] replace, Func<string, T> play)
        {
            using (Process server = Start("GameServer", new[] { "--login", "127.0.0.1:0", "--gate", "127.0.0.1:0" }.Concat(server_args).ToArray()))
            {
                try
                {
                    string login = Regex.Match(server.StandardOutput.ReadLine(), "login server on (\\S+),").Groups[1].Value;
                    var said = server.StandardOutput.ReadToEndAsync();
                    server.StandardError.ReadToEndAsync();
                    server.StandardInput.Write(serverInput);
                    server.StandardInput.Flush();
                    T result = play(Resources(new[] { "127.0.0.1:7001", login }.Concat(replace).ToArray()));
                    server.Kill();
                    return (result, said.Result);
                }
                finally
                {
                    server.Kill();
                }
            }
        }
    }
}
