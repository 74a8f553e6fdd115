/*
 * Hosts ClientLogicCore for the tests. It acts as the run environment: it records each logic event
 * in Events, serves text files from Texts and player prefs from a dictionary, and runs a login
 * server and a gate that listen on loopback ports chosen by the system. The constructor installs
 * its own synchronization context, starts both servers, disposes the config and logic singletons,
 * points the app config at the login server, and then initialises the logic with itself as the
 * environment. Frame advances the logic, the core and the posted continuations once, and Until
 * repeats Frame under a five-second limit. Dispose exits the logic, closes both servers and
 * restores the caller's context.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using CyroZa;
using ElnoNia;
using JALNEDOR;
using JALNEDOR.Base;
using JALNEDOR.Unity;
using PWClientLogic;
using Xunit;

namespace AirBattle.Tests
{
    // The host around ClientLogicCore: a run environment that keeps the events it is told, a login
    // server and a gate on loopback (KCP), and frames of UpdateClientLogic + Core.Run.
    public sealed class ClientRig : ILogicRunEnvironment, IDisposable
    {
        public readonly List<KeyValuePair<int, object[]>> Events = new List<KeyValuePair<int, object[]>>();
        /// <summary>
        /// DebugConfig is served as an empty Config so the switches take their defaults;
        /// ElnoCoreTests shows that a missing file would instead leave the network off.
        /// </summary>
        public readonly Dictionary<string, string> Texts = new Dictionary<string, string> { ["DebugConfig"] = "<Config/>" };
        readonly Dictionary<string, object> mPrefs = new Dictionary<string, object>();
        /// <summary>
        /// This is the caller's context, which Dispose puts back.
        /// </summary>
        readonly SynchronizationContext mOld = SynchronizationContext.Current;
        /// <summary>
        /// Continuations posted to this context run only inside Frame, on the test thread.
        /// </summary>
        readonly UnitySynchronizationContext mContext = new UnitySynchronizationContext("ClientRig");

        public readonly Network LoginServer = new Network("LoginPeer", NetworkProtocol.KCP, Network.LEnKey);
        public readonly Network Gate = new Network("GateForC", NetworkProtocol.KCP, Network.GateEnKey);
        public readonly List<ReqLogin2Msg> LoginReqs = new List<ReqLogin2Msg>();
        public readonly List<ClientToSSShellMessage> ToGS = new List<ClientToSSShellMessage>();
        /// <summary>
        /// This is set when the client sends its enter-game request to the gate, and SendToClient
        /// sends over it, so it is null until then.
        /// </summary>
        public ISession GateSession;
        /// <summary>
        /// This handles shell messages the client sends to the gate itself; tests set it when they
        /// need those messages answered.
        /// </summary>
        public Action<ISession, ClientToGateShellMessage> OnGateShell;
        // What the login server answers; null: it stays silent.
        public AckLogin2Message LoginAnswer;
        public ulong RoleId = 4242;

        /// <summary>
        /// The logic is read through the singleton on every use rather than held in a field, so it
        /// always refers to the instance that Init set up.
        /// </summary>
        public ClientLogicCore Logic { get { return LogicSingleton<ClientLogicCore>.Inst; } }

        public ClientRig()
        {
            SynchronizationContext.SetSynchronizationContext(mContext);
            // Port 0 lets the system pick a free port, and Listen returns the address string that
            // goes into the app config below.
            string login_address = LoginServer.Listen("127.0.0.1:0");
            // By default the answer sends the client on to the gate, with the gate's own listen
            // address as its address list.
            LoginAnswer = new AckLogin2Message { GateKey = 77, GateAddressList = Gate.Listen("127.0.0.1:0"), TextKey = "", Str1 = "", Str2 = "" };
            // Each request is recorded before any answer, so LoginReqs counts requests even when
            // LoginAnswer is null.
            LoginServer.MessageHandle.Add<ReqLogin2Msg>(ReqLogin2Msg.OpCode, (ss, req) =>
            {
                LoginReqs.Add(req);
                if (LoginAnswer != null) ss.SendMessage(LoginAnswer);
            });
            // The enter-game answer carries the bytes of a dummy player built for RoleId, and the
            // client takes its current role id from it.
            Gate.MessageHandle.Add<ReqEnterGameMessage>(ReqEnterGameMessage.OpCode, (ss, req) =>
            {
                GateSession = ss;
                var players = new ListEx<DataVessel>();
                LogicStageBattle.CreateDummyPlayerData(players, RoleId);
                ss.SendMessage(new AckEnterGameMessage { AvatarDatta = DirtyData.SaveDataVesselToBytes(players[0]) });
            });
            // Shell messages meant for the game server are only stored in ToGS, where tests decode
            // them.
            Gate.MessageHandle.Add<ReqClientReadyMessage>(ReqClientReadyMessage.OpCode, (ss, req) => ss.SendMessage(new AckClientReadyMessage()));
            Gate.MessageHandle.Add<ClientToSSShellMessage>(ClientToSSShellMessage.OpCode, (ss, msg) => ToGS.Add(msg));
            Gate.MessageHandle.Add<ClientToGateShellMessage>(ClientToGateShellMessage.OpCode, (ss, msg) => { if (OnGateShell != null) OnGateShell(ss, msg); });

            ((IDisposable)LogicSingleton<DebugConfig>.Inst).Dispose();
            ((IDisposable)LogicSingleton<AppConfig>.Inst).Dispose();
            // Disposing the singletons first drops any state left by an earlier rig or test before
            // the app config is read and the logic is initialised again.
            Logic.Dispose();
            // The login address list holds only the login server's loopback address.
            LogicSingleton<AppConfig>.Inst.ReadAppCfgFile("<Config><LoginAddressList Value='" + login_address + "'/></Config>");
            // Init comes last, once both servers are listening and the config names the login
            // server.
            Logic.Init(new DummyLogger(), this);
        }

        public void Frame()
        {
            // Each frame is a fixed 0.05 s step, whatever time has really passed.
            Logic.UpdateClientLogic(0.05f);
            Core.Run();
            // After the logic step and Core.Run, the continuations posted to the rig's context run
            // here on the calling thread.
            mContext.ExecutePendingContinuations();
            // A 1 ms sleep per frame keeps Until's loop from spinning without any pause.
            Thread.Sleep(1);
        }

        public void Until(Func<bool> done)
        {
            var clock = Stopwatch.StartNew();
            while (!done())
            {
                // The check comes before each frame, so a condition that is already true costs no
                // frame; the limit is about 5000 ms of wall-clock time.
                Assert.True(clock.ElapsedMilliseconds < 5000, "timed out");
                Frame();
            }
        }

        public string Stage { get { return Logic.GetCurrentStateID(); } }

        // A message of the game logic, as the gate hands it on.
        public void SendToClient(CustomMessage msg)
        {
            // The message's id and bytes are wrapped in a gate-to-client shell and sent over the
            // session that made the enter-game request.
            GateSession.SendMessage(new GateToClientShellMessage { L2Opcode = msg.getId(), L2MsgBytes = msg.ToBytes() });
        }

        // A one-cell map, one level, the player's fighter, one room rule, no room unit rows.
        public void LoadOneCellBattle()
        {
            // The map and its tileset reach the logic through GetTextData under these names, and
            // the map names Scene.tsx as its tileset source.
            Texts["AirMap"] = "<map orientation='orthogonal' width='1' height='1' tilewidth='32' tileheight='32'><tileset firstgid='1' source='Scene.tsx'/>"
                + "<layer name='Ground' width='1' height='1'><data encoding='base64'>AQAAAA==</data></layer></map>";
            Texts["Scene"] = "<tileset name='Scene' tilewidth='32' tileheight='32' columns='1'><image source='s.png' width='32' height='32'/></tileset>";
            // GlobalCfg names AirMap as the map, which matches the Texts key above.
            LogicSingleton<GlobalCfg>.Inst.LoadFromFile("<Config><MapName Value='AirMap'/><MaxUnitCountInScene Value='20'/></Config>");
            LevelCfg.ReadCfgFile("<Config><Level LevelId='1' PlayerPrefabList='p' BulletPrefabList='b'/></Config>", "/Config/Level");
            UnitCfg.ReadCfgFile("<Config><Unit UnitID='FighterOfPlayer' UnitType='Army' CampType='Player' MoveMode='2' HitRadius='0.5' MoveSpeed='3' StoreCount='1' CarpetSize='1,1' CollisionSize='1,1'/></Config>", "/Config/Unit");
            // Room rule row 0 reads, in the declared column order: RoomLevel 1, MultipleList
            // "10,50" and FitMinFireSec 90.
            Logic.roomRule.TableAdd("RoomRule", "RoomLevel:i,MultipleList:s,FitMinFireSec:i");
            Logic.roomRule.TableRowInsert("RoomRule", 0, 1, "10,50", 90);
            // The unit table is declared with its columns but given no rows.
            Logic.roomUnitCfg.TableAdd("RoomUnitCfg", "RoomLevel:i,UnitID:s,Level:i,ArmorMin:i,ArmorMax:i,HitDownRate:d");
        }

        // Start, then the login page's button: the acks come back until the Lobby.
        public void LogInToLobby()
        {
            Until(() => Logic.IsReadyForLogin());
            Assert.Equal(0, Logic.TryLogin("pilot", "pw", "internal", ""));
            Until(() => Stage == LogicStageLobby.StateId);
        }

        // The parameters of the last event with this id; null when none came.
        public object[] LastEvent(EGameEvent id)
        {
            // When no event matches, FindLast returns a default pair, whose Value is null.
            return Events.FindLast(e => e.Key == (int)id).Value;
        }

        public void Dispose()
        {
            try
            {
                // Exit runs inside try, so the servers still close and the old context still comes
                // back if it throws.
                Logic.Exit("test");
            }
            finally
            {
                LoginServer.Dispose();
                Gate.Dispose();
                SynchronizationContext.SetSynchronizationContext(mOld);
            }
        }

        public bool IsClientEnv() { return true; }
        public string GetDeviceId() { return "test-device"; }
        public float GetClientViewInitProgress() { return 1f; }
        /// <summary>
        /// A missing text reads as an empty string, not null.
        /// </summary>
        public string GetTextData(string name, string path) { string s; return Texts.TryGetValue(name, out s) ? s : ""; }
        public void PostStageEnter(string stage_name) { }
        public void OnStageUpdate(float dt_sec) { }
        public void PreStageExit(string stage_name) { }
        public IObjViewFactory GetObjViewFactory() { return new DummyObjViewFactory(); }
        /// <summary>
        /// Events are kept in arrival order, which LastEvent searches from the end.
        /// </summary>
        public void OnLogicEvent(int event_id, params object[] param_list) { Events.Add(new KeyValuePair<int, object[]>(event_id, param_list)); }
        public int PlayerPrefs_GetInt(string key, int def) { object v; return mPrefs.TryGetValue(key, out v) ? (int)v : def; }
        public string PlayerPrefs_GetString(string key, string def) { object v; return mPrefs.TryGetValue(key, out v) ? (string)v : def; }
        public void PlayerPrefs_SetInt(string key, int v) { mPrefs[key] = v; }
        public void PlayerPrefs_SetString(string key, string v) { mPrefs[key] = v; }
    }
}
