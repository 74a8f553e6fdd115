// Stand-in for the game server's reward races: a lobby player creates a room (ReqCreateRewardRace:
// reward type, players, race length, target score, rewards) and becomes its owner; others join it by
// its number (ReqJoinRewardRace); the owner starts the race once every seat is taken, a member quits
// (ReqRewardRaceRegOp; the owner's quit closes the room). Rooms are numbered from 100001 up. The
// room's state travels as a DataVessel (vars vn.RRRoomNum, OwnerId, RewardType..., tables
// tn.RewardRacePlayerInfoList and tn.RewardRaceRewardList, the rewards by rank); each change reaches
// the members whom no ack told of it as NotifyRewardRaceRoomeState. The owner's start runs the race's
// battle (Battle.StartRace, room level 1's map): the members' scores (RRScore) and the time left reach
// them every second; when the arbiter ends the race (time out or the target score reached) they get
// the final state (BattleEnd, the final scores) before their result, and the room is gone.
using System;
using System.Collections.Generic;
using CyroZa;
using ElnoNia;
using JALNEDOR;

namespace GameServer
{
    public sealed class RewardRace : Feature
    {
        sealed class Room
        {
            public int Num;
            public ReqCreateRewardRaceMessage Rule;
            public readonly List<Account> Players = new List<Account>();
            public EGameRoomStatus State = EGameRoomStatus.WaitForClientReady;
            public AirBattleArbiter Race;
        }

        readonly Dictionary<int, Room> mRooms = new Dictionary<int, Room>();
        readonly Dictionary<Account, Room> mRoomOf = new Dictionary<Account, Room>();
        int mLastNum = 100000;
        Server mServer;

        public override void Register(Server server)
        {
            mServer = server;
            server.On<ReqCreateRewardRaceMessage>((acc, req) =>
            {
                Leave(acc);
                var room = new Room { Num = ++mLastNum, Rule = req };
                mRooms[room.Num] = room;
                Enter(acc, room);
                Server.Log("reward race: '{0}' created room {1}: type '{2}', {3} players, {4} ms, bet {5}, target {6}, rewards [{7}]", acc.AT, room.Num, req.RewardType, req.PlayerCount, req.MaxRaceMS, req.BetMultiple, req.TargetScore, string.Join(" ", req.RewardList));
                server.Send(acc, new AckCreateRewardRaceMessage { WorkNum = req.WorkNum, RoleId = acc.RoleId, RRRoomNum = room.Num, RRRoomStatus = Status(room), TextKey = "", ParamList = "" });
            });
            server.On<ReqJoinRewardRaceMessage>((acc, req) =>
            {
                Room room;
                var ack = new AckJoinRewardRaceMessage { WorkNum = req.WorkNum, RoomNum = req.RoomNum, RoleId = acc.RoleId, TextKey = "", ParamList = req.RoomNum.ToString() };
                if (!mRooms.TryGetValue(req.RoomNum, out room)) ack.TextKey = "RewardRaceNoRoom";
                else if (room.Players.Contains(acc)) { }
                else if (room.State != EGameRoomStatus.WaitForClientReady) ack.TextKey = "RewardRaceStarted";
                else if (room.Players.Count >= room.Rule.PlayerCount) ack.TextKey = "RewardRaceFull";
                else
                {
                    Leave(acc);
                    Enter(acc, room);
                    Notify(room, acc);
                }
                ack.Err = ack.TextKey.Length == 0 ? 0 : 1;
                if (ack.Err == 0) ack.RRRoomStatus = Status(room);
                Server.Log("reward race: '{0}' joins room {1}: {2}", acc.AT, req.RoomNum, ack.Err == 0 ? room.Players.Count + " of " + room.Rule.PlayerCount + " players" : ack.TextKey);
                server.Send(acc, ack);
            });
            server.On<ReqRewardRaceRegOpMessage>((acc, req) =>
            {
                Room room;
                var ack = new AckRewardRaceRegOpMessage { RoleId = acc.RoleId, RoomNum = req.RoomNum, Op = req.Op, ErrMsg = "" };
                if (!mRooms.TryGetValue(req.RoomNum, out room) || !room.Players.Contains(acc)) ack.ErrMsg = "not in the room";
                else if (req.Op == ERewardRaceRegOp.Quit) Leave(acc);
                else if (room.Players[0] != acc) ack.ErrMsg = "not the owner";
                else if (room.State != EGameRoomStatus.WaitForClientReady) ack.ErrMsg = "already started";
                else if (room.Players.Count < room.Rule.PlayerCount) ack.ErrMsg = "seats free";
                else
                {
                    room.State = EGameRoomStatus.InBattle;
                    Notify(room, null);
                    Start(room);
                }
                ack.Err = ack.ErrMsg.Length == 0 ? 0 : 1;
                Server.Log("reward race: '{0}' {1} room {2}: {3}", acc.AT, req.Op, req.RoomNum, ack.Err == 0 ? (room.State + ", " + room.Players.Count + " players") : ack.ErrMsg);
                server.Send(acc, ack);
            });
        }

        void Enter(Account acc, Room room)
        {
            room.Players.Add(acc);
            mRoomOf[acc] = room;
        }

        // Takes the account out of its room, if any; the others learn of it, and the owner's leaving
        // closes the room (its last state, sent to the others, still names him as its owner).
        void Leave(Account acc)
        {
            Room room;
            if (!mRoomOf.TryGetValue(acc, out room)) return;
            mRoomOf.Remove(acc);
            if (room.Players[0] != acc)
            {
                room.Players.Remove(acc);
                Notify(room, null);
                return;
            }
            room.State = EGameRoomStatus.Closed;
            mRooms.Remove(room.Num);
            Notify(room, acc);
            foreach (Account other in room.Players) mRoomOf.Remove(other);
            room.Players.Clear();
        }

        // The race's battle: a board a member in seat order, with the rule, the length, the bet
        // multiple and the target score of the create request.
        void Start(Room room)
        {
            var settings = new DataVessel();
            settings.VarSetInt("LevelId", 1);
            settings.VarSetInt("GameRule", (int)EGameRule.RewardRace);
            settings.VarSetInt("RoomMaxPlayerCount", room.Players.Count);
            settings.VarSetLong("RoomMaxDurationMS", room.Rule.MaxRaceMS);
            settings.VarSetLong("BetMultiple", room.Rule.BetMultiple);
            settings.VarSetLong("RoomGoalScore", room.Rule.TargetScore);
            room.Race = mServer.Get<Battle>().StartRace(new List<Account>(room.Players), settings, () => Progress(room));
        }

        // The race's scores and time left to its members; at its end the final state, the ranking in
        // the log, and the room is gone.
        void Progress(Room room)
        {
            if (room.Race.result != EGameResult.None) room.State = EGameRoomStatus.BattleEnd;
            Notify(room, null);
            if (room.State != EGameRoomStatus.BattleEnd) return;
            mRooms.Remove(room.Num);
            foreach (Account member in room.Players) mRoomOf.Remove(member);
            var ranking = new List<string>();
            foreach (AirBattleArbiter.TrackSortDataByScore rank in room.Race.trackSortDataList)
                ranking.Add(string.Format("{0}. '{1}' {2}", ranking.Count + 1, rank.Track.AT, rank.Track.GetCurScore()));
            Server.Log("reward race: room {0} ends: {1}", room.Num, string.Join(", ", ranking));
        }

        void Notify(Room room, Account skip)
        {
            byte[] status = Status(room);
            foreach (Account member in room.Players)
                if (member != skip) mServer.Send(member, new NotifyRewardRaceRoomeStateMessage { RRRoomNum = room.Num, State = room.State, RRRoomStatus = status });
        }

        static byte[] Status(Room room)
        {
            var dv = new DataVessel();
            dv.VarSetInt(vn.RRRoomNum, room.Num);
            dv.VarSetULong(vn.OwnerId, room.Players.Count > 0 ? room.Players[0].RoleId : 0);
            dv.VarSetStr(vn.RewardType, room.Rule.RewardType ?? "");
            dv.VarSetInt(vn.RoomMaxPlayerCount, room.Rule.PlayerCount);
            dv.VarSetLong(vn.RoomMaxDurationMS, room.Rule.MaxRaceMS);
            dv.VarSetLong(vn.ResidualRaceMS, room.Race == null ? room.Rule.MaxRaceMS : Math.Max(0, room.Race.GetResidualMS()));
            dv.VarSetLong(vn.BetMultiple, room.Rule.BetMultiple);
            dv.VarSetLong(vn.RoomGoalScore, room.Rule.TargetScore);
            dv.TableAdd(tn.RewardRacePlayerInfoList, tn.RewardRacePlayerInfoList_Def);
            for (int i = 0; i < room.Players.Count; i++)
            {
                DataVessel role = room.Players[i].Role;
                dv.TableRowInsertEmpty(tn.RewardRacePlayerInfoList, i);
                dv.TableFieldSetULong(tn.RewardRacePlayerInfoList, i, "RoleId", room.Players[i].RoleId);
                dv.TableFieldSetStr(tn.RewardRacePlayerInfoList, i, "Nick", role.TableFieldGetStr("role", 0, "Nick"));
                dv.TableFieldSetStr(tn.RewardRacePlayerInfoList, i, "Portrait", role.TableFieldGetStr("role", 0, "Portrait"));
                dv.TableFieldSetBool(tn.RewardRacePlayerInfoList, i, "IsRoomOwner", i == 0);
                GameBoardTrackData track = room.Race?.GetGameBoardTrackData(room.Players[i].RoleId);
                if (track != null) dv.TableFieldSetLong(tn.RewardRacePlayerInfoList, i, "RRScore", track.GetCurScore());
            }
            dv.TableAdd(tn.RewardRaceRewardList, tn.RewardRaceRewardList_Def);
            for (int i = 0; i < room.Rule.RewardList.Count; i++)
            {
                dv.TableRowInsertEmpty(tn.RewardRaceRewardList, i);
                dv.TableFieldSetStr(tn.RewardRaceRewardList, i, "Reward", room.Rule.RewardList[i]);
            }
            return dv.SaveToBinary();
        }
    }
}
