// Stand-in for the game server's battle side. ReqCreateBattle (room level and settings from the
// client) is refused when the gold is below the level's MiniGold in Tables/RoomRule or a battle of
// the account still runs (it ends by itself 40 s after the client's last input); otherwise
// AckCreateBattle, then NotifyInitGameScene with one board (scene mode SingleOnline, the client's
// settings plus a random seed as the room param, the account's role as the board's player).
// A reward race's start (RewardRace.cs) opens a room for its members the same way (StartRace): a
// board a member in seat order, the race's settings as the room param, the scene to every member.
// ReqStartGameScene from every member of the room -> AckStartGameScene to each, and the project's
// own AirBattleArbiter paces the battle: every 5th tick a NotifyTickBucketInput to the board's
// player. The client's record events come in through ReqSubmitTickBucketInput: consume/income reports move the battle's gold and coupon, a hit-down
// request is granted (NotifyHitDownUnit + AckHitDownUnit; its drop comes back in a report), a boom
// request takes the warheads for Tables/Battle's BombGold each (RecordEventBoomResult), a game over
// ends the battle with a RecordEventGameResult; each account then keeps its board's gold, coupon,
// points and warheads (NotifySyncProperty). A race's progress runs every second of the battle and
// once more when its result is out, before the members get it. ReqGetIncomePoint lends the income
// points asked for.
// Tables/RoomUnitCfg is pushed to a ready client.
// A battle goes on while its player is away (logged out, the connection lost) until the arbiter ends
// it; the account enters the game with GSNodeId 1 meanwhile (Running), and its ReqReturnGameScene
// gets the scene again (its board with the gold the battle holds) and AckReturnGameScene, or an error
// when the battle has ended; its ReqStartGameScene then gets the history of the board (the arbiter's
// SendHistoryFinalInput, the input locked while it replays) and the arbiter's tick to go on from.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using CyroZa;
using ElnoNia;
using JALNEDOR;

namespace GameServer
{
    public sealed class Battle : Feature
    {
        readonly Dictionary<Account, Room> mRooms = new Dictionary<Account, Room>();
        readonly Random mRandom = new Random();
        uint mLastRoomId;
        Server mServer;

        public override void Register(Server server)
        {
            mServer = server;
            server.ClientReady += acc => server.Send(acc, new NotifyCfgFromServerMessage { CfgTblName = "RoomUnitCfg", CfgBin = Tables.Bytes("RoomUnitCfg") });
            server.On<ReqCreateBattleMessage>((acc, req) =>
            {
                var settings = new DataVessel();
                settings.LoadFromBinary(req.BattleSettingsData);
                int level = settings.VarGetInt("LevelId", 0);
                DataVessel rule = Tables.Load("RoomRule");
                int row = rule.TableRowFind("RoomRule", "RoomLevel", new XVar(level));
                Room running;
                if (row < 0 || acc.Get("Gold") < rule.TableFieldGetLong("RoomRule", row, "MiniGold") || (mRooms.TryGetValue(acc, out running) && running.Started))
                {
                    Server.Log("battle: '{0}' may not play room level {1} with gold {2}", acc.AT, level, acc.Get("Gold"));
                    server.Send(acc, new AckCreateBattleMessage { WorkNum = req.WorkNum, AT = acc.AT, RoleId = acc.RoleId, Err = 1, PromptKey = "ReadyPanelTipsPanel1_01" });
                    return;
                }
                Room room = Open(new List<Account> { acc }, settings);
                server.Send(acc, new AckCreateBattleMessage { WorkNum = req.WorkNum, AT = acc.AT, RoleId = acc.RoleId, TempRoomNum = (int)room.Id, PromptKey = "" });
                Init(room, acc);
                Server.Log("battle: '{0}' is in room {1}, level {2}, gold {3}", acc.AT, room.Id, level, acc.Get("Gold"));
            });
            server.On<ReqReturnGameSceneMessage>((acc, req) =>
            {
                Room room;
                if (!Running(acc))
                {
                    Server.Log("battle: '{0}' has no battle to return to", acc.AT);
                    server.Send(acc, new AckReturnGameSceneMessage { ClientAfid = req.ClientAfid, Err = 1, ErrMsg = "BattleEnded" });
                    return;
                }
                mRooms.TryGetValue(acc, out room);
                room.Returning.Add(acc);
                Init(room, acc);
                server.Send(acc, new AckReturnGameSceneMessage { ClientAfid = req.ClientAfid });
                Server.Log("battle: '{0}' returns to room {1} at tick {2}, gold {3}", acc.AT, room.Id, room.Arbiter.curTick, room.Arbiter.GetGameBoardTrackData(acc.RoleId).GetGold());
            });
            server.On<ReqStartGameSceneMessage>((acc, req) =>
            {
                Room room;
                if (mRooms.TryGetValue(acc, out room) && room.Started && room.Returning.Remove(acc))
                {
                    room.Arbiter.SendHistoryFinalInput(acc.RoleId);
                    server.Send(acc, new AckStartGameSceneMessage { ClientAfid = req.ClientAfid, SrcTailTick = room.Arbiter.curTick });
                    return;
                }
                if (room == null || room.Started)
                {
                    server.Send(acc, new AckStartGameSceneMessage { Err = 1, ClientAfid = req.ClientAfid });
                    return;
                }
                room.Ready[acc] = req.ClientAfid;
                if (room.Ready.Count < room.Members.Count) return;
                room.Arbiter.StartArbiter();
                room.Started = true;
                foreach (KeyValuePair<Account, long> ready in room.Ready)
                    server.Send(ready.Key, new AckStartGameSceneMessage { ClientAfid = ready.Value, SrcTailTick = room.Arbiter.curTick });
                Server.Log("battle: room {0} starts", room.Id);
                Run(room);
            });
            server.On<ReqSubmitTickBucketInputMessage>((acc, req) =>
            {
                Room room;
                RecordEvent re = RecordEvent.FromBox(req.EventBox);
                if (re != null && mRooms.TryGetValue(acc, out room)) room.Arbiter.eventReceiver.Push(re);
            });
            server.On<ReqGetIncomePointMessage>((acc, req) =>
            {
                if (!mRooms.ContainsKey(acc) || req.ReqGoldIP < 0 || req.ReqCouponIP < 0) return;
                server.Send(acc, new AckGetIncomePointMessage { RoleId = acc.RoleId, GoldIP = req.ReqGoldIP, CouponIP = req.ReqCouponIP });
            });
        }

        // A battle room for the accounts in seat order: its arbiter set up with the settings (a random
        // seed added) and a board for each account's role.
        Room Open(List<Account> members, DataVessel settings)
        {
            var room = new Room(mServer, members, ++mLastRoomId);
            foreach (Account acc in members) mRooms[acc] = room;
            settings.VarSetInt("RandomSeed", mRandom.Next(1, 100000));
            room.Settings = settings;
            var players = new ListEx<DataVessel>();
            foreach (Account acc in members)
            {
                var player = new DataVessel();
                DirtyData.LoadDataVesselFromBytes(acc.AvatarData(), player);
                players.Add(player);
            }
            room.Arbiter.InitArbiter(room, EArbiterMode.Battle, room, new Books(room), settings, players);
            return room;
        }

        // The account's battle has started and its result is not out.
        public bool Running(Account acc)
        {
            Room room;
            return mRooms.TryGetValue(acc, out room) && room.Started && room.Arbiter.result == EGameResult.None;
        }

        // NotifyInitGameScene to the accounts given: a board a member in seat order (its role as the
        // battle holds it), the settings as the room param.
        void Init(Room room, params Account[] to)
        {
            var init = new NotifyInitGameSceneMessage { RoomId = room.Id };
            init.StartBean.GameSceneMode = EGameRoomMode.SingleOnline;
            init.StartBean.mRoomParam = DirtyData.SaveDataVesselToBytes(room.Settings);
            for (int i = 0; i < room.Members.Count; i++)
            {
                Account acc = room.Members[i];
                byte[] avatar = DirtyData.SaveDataVesselToBytes(room.Arbiter.GetGameBoardTrackData(i).avatarData);
                init.StartBean.mBeanList.Add(new PlayerBriefBean { RoleId = acc.RoleId, AT = acc.AT, AvatarData = avatar });
                init.RoleList.Add(acc.RoleId);
            }
            foreach (Account acc in to) mServer.Send(acc, init);
        }

        // A reward race's battle for its members in seat order, with the race's settings (RewardRace
        // rule, players, length, target score): the members get the scene; progress runs every second
        // of the battle and once more when its result is out. The race's arbiter.
        public AirBattleArbiter StartRace(List<Account> members, DataVessel settings, Action progress)
        {
            Room room = Open(members, settings);
            room.Progress = progress;
            Init(room, members.ToArray());
            Server.Log("battle: race room {0} for {1} players, {2} ms, target score {3}", room.Id, members.Count, settings.VarGetLong("RoomMaxDurationMS", 0), settings.VarGetLong("RoomGoalScore", 0));
            return room.Arbiter;
        }

        // Runs the room's arbiter in real time until its result is out.
        async void Run(Room room)
        {
            var clock = Stopwatch.StartNew();
            long last = 0;
            while (room.Arbiter.result == EGameResult.None)
            {
                await Task.Delay(10);
                long now = clock.ElapsedMilliseconds;
                room.Arbiter.UpdateArbiter(now - last);
                last = now;
            }
            foreach (Account acc in room.Members)
            {
                Room current;
                if (mRooms.TryGetValue(acc, out current) && current == room) mRooms.Remove(acc);
            }
        }

        // One battle: the room its arbiter asks for the players (the members, in seat order), and the
        // arbiter's sender (tick buckets to each board's player).
        sealed class Room : ArbiterEventSender, IGameRoom
        {
            public readonly Server Server;
            public readonly List<Account> Members;
            public readonly uint Id;
            public readonly AirBattleArbiter Arbiter = new AirBattleArbiter();
            public DataVessel Settings;
            // The members that asked to start, with their affair ids.
            public readonly Dictionary<Account, long> Ready = new Dictionary<Account, long>();
            // The members that came back and did not ask to start yet.
            public readonly HashSet<Account> Returning = new HashSet<Account>();
            public bool Started;
            public Action Progress;

            public Room(Server server, List<Account> members, uint id)
            {
                Server = server;
                Members = members;
                Id = id;
            }

            public List<ulong> GetRoleList() { return Members.ConvertAll(m => m.RoleId); }

            // A member that came back gets the tick buckets in the history, once it asks to start.
            public override void SendSrvRecordEvent(ulong role_id, int tail_tick, short board_index, ListEx<RecordEvent> el)
            {
                if (!Returning.Contains(Members.Find(m => m.RoleId == role_id)))
                    SendBucket(TickBucketInputType.Srv, false, role_id, tail_tick, board_index, el);
            }

            public override void SendRecordEventToViewers(ICollection<ulong> viewer_list, int tail_tick, short board_index, ListEx<RecordEvent> el, bool lock_input)
            {
                foreach (ulong role_id in viewer_list)
                    SendBucket(TickBucketInputType.Final, lock_input, role_id, tail_tick, board_index, el);
            }

            // A tick bucket to the member of that role.
            void SendBucket(TickBucketInputType type, bool lock_input, ulong role_id, int tail_tick, short board_index, ListEx<RecordEvent> el)
            {
                var tbi = new TickBucketInput();
                tbi.Set(type, lock_input, role_id, tail_tick, board_index, el);
                var buf = new DynamicBuffer(256, 1 << 16);
                tbi.write(buf);
                Server.Send(Members.Find(m => m.RoleId == role_id), new NotifyTickBucketInputMessage { TickBucketInputData = buf.ToBytes() });
            }
            public override void Update() { }
            public override void GetCupChange(out int WinCup, out int DrawCup, out int LoseCup) { WinCup = 26; DrawCup = 0; LoseCup = 21; }
            public override void OnSetGameOverTick(ulong role_id, int tick, short board_index) { Server.Log("battle: room {0} is over at tick {1}", Id, tick); }
        }

        // What the arbiter hands on: the client's record events and the battle's result.
        sealed class Books : ArbiterEventHandler
        {
            readonly Room mRoom;
            long mProgressMS;

            public Books(Room room) { mRoom = room; }

            public override void OnArbiterUpdate(long elapse_ms)
            {
                if (mRoom.Progress == null || mRoom.Arbiter.result != EGameResult.None) return;
                mProgressMS += elapse_ms;
                if (mProgressMS < 1000) return;
                mProgressMS = 0;
                mRoom.Progress();
            }
            public override void OnScoreChanged(ulong role_id) { }
            public override void AfterGenerateGameResult() { }

            public override void OnReceiveClientInput(RecordEvent re)
            {
                GameBoardTrackData track = mRoom.Arbiter.GetGameBoardTrackData(re.mBoardIndex);
                var report = re as RecordEventReportConsumeIncome;
                if (report != null)
                {
                    track.ChangeGold(report.GoldInc);
                    track.ChangeCoupon(report.CouponInc);
                    track.ChangeConsume(report.ConsumeInc);
                    track.ChangeIncomeOfTrack(report.IncomeInc);
                }
                var boom = re as RecordEventReqBoom;
                if (boom != null && boom.UseBombCount > 0 && track.GetBomb() >= boom.UseBombCount)
                {
                    long gold = boom.UseBombCount * Tables.Load("Battle").VarGetLong("BombGold", 0);
                    track.ChangeBomb(-boom.UseBombCount);
                    track.ChangeGold(gold);
                    track.AddSrvEvent(new RecordEventBoomResult(mRoom.Arbiter.GenerateEventNum(), mRoom.Arbiter.curTick, re.mBoardIndex, boom.AffairId, boom.UseBombCount, gold, 0));
                }
                var hit = re as RecordEventReqHitDownUnit;
                if (hit != null)
                {
                    Account acc = mRoom.Members[re.mBoardIndex];
                    Server.Log("battle: room {0} hit down {1} '{2}' for gold {3}", mRoom.Id, hit.TargetObjId, hit.UnitCfg, hit.GoldReqSum);
                    mRoom.Server.Send(acc, new NotifyHitDownUnitMessage { RoleId = acc.RoleId, TargetObjId = hit.TargetObjId, Multiple = hit.Multiple, UnitCfg = hit.UnitCfg, DropGold = hit.GoldReqSum, DropCoupon = hit.CouponReqSum, Text = "" });
                    mRoom.Server.Send(acc, new AckHitDownUnitMessage { TargetObjId = hit.TargetObjId, Multiple = hit.Multiple, UnitCfg = hit.UnitCfg, GoldReq = hit.GoldReqSum, CouponReq = hit.CouponReqSum });
                }
            }

            public override void OnGenerateGameResultForOneTrack(RecordEventGameResult re)
            {
                if (re.mBoardIndex == 0 && mRoom.Progress != null) mRoom.Progress();
                Account acc = mRoom.Members[re.mBoardIndex];
                CmpBlockPlayerData.SetProperty(acc.Role, "Gold", re.GetGold);
                CmpBlockPlayerData.SetProperty(acc.Role, "Coupon", re.GetCoupon);
                CmpBlockPlayerData.ChangeProperty(acc.Role, "AccPoint", re.GetAccPoint);
                CmpBlockPlayerData.SetProperty(acc.Role, "Bomb", mRoom.Arbiter.GetGameBoardTrackData(re.mBoardIndex).GetBomb());
                Server.Log("battle: room {0} ends: '{1}' keeps gold {2}, coupon {3}, points {4}, warheads {5}", mRoom.Id, acc.AT, acc.Get("Gold"), acc.Get("Coupon"), acc.Get("AccPoint"), acc.Get("Bomb"));
                mRoom.Server.Send(acc, new NotifySyncPropertyMessage { RoleId = acc.RoleId, AvatarData = acc.AvatarData(), InRoomData = new byte[0] });
            }
        }
    }
}
