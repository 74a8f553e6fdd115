// Stand-in for the game server's battle side. ReqCreateBattle (room level and settings from the
// client) is refused when the gold is below the level's MiniGold in Tables/RoomRule or a battle of
// the account still runs (it ends by itself 40 s after the client's last input); otherwise
// AckCreateBattle, then NotifyInitGameScene with one board (scene mode SingleOnline, the client's
// settings plus a random seed as the room param, the account's role as the board's player).
// ReqStartGameScene -> AckStartGameScene, and the project's own AirBattleArbiter paces the battle:
// every 5th tick a NotifyTickBucketInput. The client's record events come in through
// ReqSubmitTickBucketInput: consume/income reports move the battle's gold and coupon, a hit-down
// request is granted (NotifyHitDownUnit + AckHitDownUnit; its drop comes back in a report), a boom
// request takes the warheads for Tables/Battle's BombGold each (RecordEventBoomResult), a game over
// ends the battle with a RecordEventGameResult; the account then keeps the battle's gold, coupon,
// points and warheads (NotifySyncProperty). ReqGetIncomePoint lends the income points asked for.
// Tables/RoomUnitCfg is pushed to a ready client.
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

        public override void Register(Server server)
        {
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
                var room = new Room(server, acc, ++mLastRoomId);
                mRooms[acc] = room;
                settings.VarSetInt("RandomSeed", mRandom.Next(1, 100000));
                byte[] avatar = acc.AvatarData();
                var player = new DataVessel();
                DirtyData.LoadDataVesselFromBytes(avatar, player);
                var players = new ListEx<DataVessel> { player };
                room.Arbiter.InitArbiter(room, EArbiterMode.Battle, room, new Books(room), settings, players);
                server.Send(acc, new AckCreateBattleMessage { WorkNum = req.WorkNum, AT = acc.AT, RoleId = acc.RoleId, TempRoomNum = (int)room.Id, PromptKey = "" });
                var init = new NotifyInitGameSceneMessage { RoomId = room.Id };
                init.StartBean.GameSceneMode = EGameRoomMode.SingleOnline;
                init.StartBean.mRoomParam = DirtyData.SaveDataVesselToBytes(settings);
                init.StartBean.mBeanList.Add(new PlayerBriefBean { RoleId = acc.RoleId, AT = acc.AT, AvatarData = avatar });
                init.RoleList.Add(acc.RoleId);
                server.Send(acc, init);
                Server.Log("battle: '{0}' is in room {1}, level {2}, gold {3}", acc.AT, room.Id, level, acc.Get("Gold"));
            });
            server.On<ReqStartGameSceneMessage>((acc, req) =>
            {
                Room room;
                if (!mRooms.TryGetValue(acc, out room) || room.Started)
                {
                    server.Send(acc, new AckStartGameSceneMessage { Err = 1, ClientAfid = req.ClientAfid });
                    return;
                }
                room.Arbiter.StartArbiter();
                room.Started = true;
                server.Send(acc, new AckStartGameSceneMessage { ClientAfid = req.ClientAfid, SrcTailTick = room.Arbiter.curTick });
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
            Room current;
            if (mRooms.TryGetValue(room.Acc, out current) && current == room) mRooms.Remove(room.Acc);
        }

        // One battle: the room its arbiter asks for the players, and the arbiter's sender (tick
        // buckets to the client).
        sealed class Room : ArbiterEventSender, IGameRoom
        {
            public readonly Server Server;
            public readonly Account Acc;
            public readonly uint Id;
            public readonly AirBattleArbiter Arbiter = new AirBattleArbiter();
            public bool Started;

            public Room(Server server, Account acc, uint id)
            {
                Server = server;
                Acc = acc;
                Id = id;
            }

            public List<ulong> GetRoleList() { return new List<ulong> { Acc.RoleId }; }

            public override void SendSrvRecordEvent(ulong role_id, int tail_tick, short board_index, ListEx<RecordEvent> el)
            {
                var tbi = new TickBucketInput();
                tbi.Set(TickBucketInputType.Srv, false, role_id, tail_tick, board_index, el);
                var buf = new DynamicBuffer(256, 1 << 16);
                tbi.write(buf);
                Server.Send(Acc, new NotifyTickBucketInputMessage { TickBucketInputData = buf.ToBytes() });
            }

            public override void SendRecordEventToViewers(ICollection<ulong> viewer_list, int tail_tick, short board_index, ListEx<RecordEvent> el, bool lock_input) { }
            public override void Update() { }
            public override void GetCupChange(out int WinCup, out int DrawCup, out int LoseCup) { WinCup = 26; DrawCup = 0; LoseCup = 21; }
            public override void OnSetGameOverTick(ulong role_id, int tick, short board_index) { Server.Log("battle: room {0} is over at tick {1}", Id, tick); }
        }

        // What the arbiter hands on: the client's record events and the battle's result.
        sealed class Books : ArbiterEventHandler
        {
            readonly Room mRoom;

            public Books(Room room) { mRoom = room; }

            public override void OnArbiterUpdate(long elapse_ms) { }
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
                    Server.Log("battle: room {0} hit down {1} '{2}' for gold {3}", mRoom.Id, hit.TargetObjId, hit.UnitCfg, hit.GoldReqSum);
                    mRoom.Server.Send(mRoom.Acc, new NotifyHitDownUnitMessage { RoleId = mRoom.Acc.RoleId, TargetObjId = hit.TargetObjId, Multiple = hit.Multiple, UnitCfg = hit.UnitCfg, DropGold = hit.GoldReqSum, DropCoupon = hit.CouponReqSum, Text = "" });
                    mRoom.Server.Send(mRoom.Acc, new AckHitDownUnitMessage { TargetObjId = hit.TargetObjId, Multiple = hit.Multiple, UnitCfg = hit.UnitCfg, GoldReq = hit.GoldReqSum, CouponReq = hit.CouponReqSum });
                }
            }

            public override void OnGenerateGameResultForOneTrack(RecordEventGameResult re)
            {
                Account acc = mRoom.Acc;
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
