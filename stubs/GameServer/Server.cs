// Stand-in for the game's server: the login server and the gate (KCP, through the project's own
// JALNEDOR.Unity.Network) and the game logic behind the gate, all in one console program, with the
// accounts kept in memory while it runs. The messages are the project's own classes.
// Each feature area is a file with a Feature subclass that adds its handlers (Login.cs, Gate.cs,
// Lobby.cs...); the server finds them by reflection.
// Settings: --login ip:port (or GAMESERVER_LOGIN; default 127.0.0.1:7001) and --gate ip:port (or
// GAMESERVER_GATE; default 127.0.0.1:7010); port 0 takes a free one. The first output line names both.
// --new-role Var=value,... (or GAMESERVER_NEW_ROLE) sets start values of new roles over Tables/NewRole.txt.
// Standard input takes operator commands, one a line ("<name> <arguments>"); features add them to Commands.
using System;
using System.Collections.Generic;
using System.Threading;
using JALNEDOR;
using JALNEDOR.Base;
using JALNEDOR.Unity;

namespace GameServer
{
    // One feature area of the server: adds its handlers to the server it is given.
    public abstract class Feature
    {
        public abstract void Register(Server server);
    }

    public sealed class Server : IDisposable
    {
        public readonly Network Login = new Network("LoginPeer", NetworkProtocol.KCP, Network.LEnKey);
        public readonly Network Gate = new Network("GateForC", NetworkProtocol.KCP, Network.GateEnKey);
        public string LoginAddress { get; }
        public string GateAddress { get; }
        // Accounts by account token ("channel:account").
        public readonly Dictionary<string, Account> Accounts = new Dictionary<string, Account>();
        // The gate's client is ready (after AckEnterGame, before AckClientReady): the time for pushes.
        public event Action<Account> ClientReady;
        // Operator commands by name; each gets the rest of its line.
        public readonly Dictionary<string, Action<string>> Commands = new Dictionary<string, Action<string>>();

        readonly Dictionary<long, Account> mBySession = new Dictionary<long, Account>();
        readonly Dictionary<ushort, Action<Account, byte[]>> mHandlers = new Dictionary<ushort, Action<Account, byte[]>>();
        readonly List<Feature> mFeatures = new List<Feature>();
        ulong mLastRoleId = 10000;

        public Server(string login_address, string gate_address)
        {
            LoginAddress = Login.Listen(login_address);
            GateAddress = Gate.Listen(gate_address);
            Gate.MessageHandle.Add<ClientToGateShellMessage>(ClientToGateShellMessage.OpCode, (ss, shell) => Dispatch(ss, shell.L2Opcode, shell.L2MsgBytes));
            Gate.MessageHandle.Add<ClientToSSShellMessage>(ClientToSSShellMessage.OpCode, (ss, shell) => Dispatch(ss, shell.L2Opcode, shell.L2MsgBytes));
            Gate.OnDisconnected += (net, ss) => mBySession.Remove(ss.GetId());
            foreach (Type t in typeof(Server).Assembly.GetTypes())
                if (t.IsSubclassOf(typeof(Feature)) && !t.IsAbstract)
                    mFeatures.Add((Feature)Activator.CreateInstance(t));
            foreach (Feature f in mFeatures) f.Register(this);
        }

        // The feature of that type, for a feature that hands work on to another.
        public T Get<T>() where T : Feature
        {
            return (T)mFeatures.Find(f => f is T);
        }

        // The account of a token, made on its first login.
        public Account GetAccount(string at, string name)
        {
            Account acc;
            if (!Accounts.TryGetValue(at, out acc))
                Accounts[at] = acc = new Account(at, name, ++mLastRoleId);
            return acc;
        }

        // The account logged in on a gate session, null when none is.
        public Account Find(ISession session)
        {
            Account acc;
            return mBySession.TryGetValue(session.GetId(), out acc) ? acc : null;
        }

        public void Bind(Account acc, ISession session)
        {
            acc.Session = session;
            mBySession[session.GetId()] = acc;
        }

        public void RaiseClientReady(Account acc)
        {
            ClientReady?.Invoke(acc);
        }

        // A game message from the client (inside an op-20 or op-16 shell), by its opcode.
        public void On<T>(Action<Account, T> handler) where T : CustomMessage, new()
        {
            mHandlers[new T().getId()] = (acc, bytes) =>
            {
                var msg = new T();
                msg.read(new MemoryBlockBuffer(bytes, 0, bytes.Length, true));
                handler(acc, msg);
            };
        }

        void Dispatch(ISession session, ushort opcode, byte[] bytes)
        {
            Account acc = Find(session);
            Action<Account, byte[]> handler;
            if (acc == null)
                Log("gate: message {0} from {1}, who has not entered the game", opcode, session.RemoteAddress);
            else if (!mHandlers.TryGetValue(opcode, out handler))
                Log("gate: no handler for message {0} of {1}", opcode, acc.Name);
            else
            {
                try
                {
                    handler(acc, bytes ?? new byte[0]);
                }
                catch (Exception e)
                {
                    Log("gate: message {0} of {1} failed: {2}", opcode, acc.Name, e);
                }
            }
        }

        // A game message to the client, in the gate's op-21 shell.
        public void Send(Account acc, CustomMessage msg)
        {
            if (acc.Session == null || !acc.Session.IsValid) return;
            acc.Session.SendMessage(new GateToClientShellMessage { L2Opcode = msg.getId(), L2MsgBytes = msg.ToBytes() });
        }

        public static void Log(string format, params object[] args)
        {
            Console.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff ") + string.Format(format, args));
        }

        public void Dispose()
        {
            Login.Dispose();
            Gate.Dispose();
        }

        static string Setting(string[] args, string flag, string env, string def)
        {
            for (int i = 0; i + 1 < args.Length; i++)
                if (args[i] == flag) return args[i + 1];
            string v = Environment.GetEnvironmentVariable(env);
            return string.IsNullOrEmpty(v) ? def : v;
        }

        public static int Main(string[] args)
        {
            Account.NewRole = Setting(args, "--new-role", "GAMESERVER_NEW_ROLE", "");
            var context = new UnitySynchronizationContext("GameServer");
            SynchronizationContext.SetSynchronizationContext(context);
            using (var server = new Server(Setting(args, "--login", "GAMESERVER_LOGIN", "127.0.0.1:7001"), Setting(args, "--gate", "GAMESERVER_GATE", "127.0.0.1:7010")))
            {
                Log("login server on {0}, gate on {1}", server.LoginAddress, server.GateAddress);
                new Thread(() =>
                {
                    string line;
                    while ((line = Console.ReadLine()) != null)
                    {
                        string[] cmd = line.Trim().Split(new[] { ' ' }, 2);
                        Action<string> run;
                        if (server.Commands.TryGetValue(cmd[0], out run)) context.Post(_ => run(cmd.Length > 1 ? cmd[1] : ""), null);
                        else if (cmd[0].Length > 0) Log("commands: {0}", string.Join(", ", server.Commands.Keys));
                    }
                }) { IsBackground = true }.Start();
                while (true)
                {
                    Core.Run();
                    context.ExecutePendingContinuations();
                    Thread.Sleep(1);
                }
            }
        }
    }
}
