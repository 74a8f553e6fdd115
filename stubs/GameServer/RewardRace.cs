// Stand-in for the game server's reward races: a lobby player creates a room (ReqCreateRewardRace:
// reward type, players, race length, target score, rewards) and becomes its owner; others join it by
// its number (ReqJoinRewardRace); the owner starts the race once every seat is taken, a member quits
// (ReqRewardRaceRegOp; the owner's quit closes the room). Rooms are numbered from 100001 up. The
// room's state travels as a DataVessel (vars vn.RRRoomNum, OwnerId, RewardType..., tables
// tn.RewardRacePlayerInfoList and tn.RewardRaceRewardList); each change reaches the members whom no
// ack told of it as NotifyRewardRaceRoomeState. The race's battle itself is not run here.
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

        // Takes the account out of its room, if any; the others learn of it, and the owner's leaving closes the room.
        void Leave(Account acc)
        {
            Room room;
            if (!mRoomOf.TryGetValue(acc, out room)) return;
            mRoomOf.Remove(acc);
            bool owner = room.Players[0] == acc;
            room.Players.Remove(acc);
            if (owner)
            {
                room.State = EGameRoomStatus.Closed;
                mRooms.Remove(room.Num);
                foreach (Account other in room.Players) mRoomOf.Remove(other);
            }
            Notify(room, null);
            if (owner) room.Players.Clear();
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
            dv.VarSetLong(vn.ResidualRaceMS, room.Rule.MaxRaceMS);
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
