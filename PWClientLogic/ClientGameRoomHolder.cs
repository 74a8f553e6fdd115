/*
 * Owns the client's single game-room logic object. ResetGameRoom destroys any earlier room and
 * creates a fresh one through the object factory, and the other methods forward scene setup,
 * per-tick updates and exit to that CmpGameRoom. Because mGameRoom starts null, ResetGameRoom must
 * run before any of them.
 */
using JALNEDOR;
using ElnoNia;
using CyroZa;
using System.Collections.Generic;
using GarteVik;

namespace PWClientLogic
{
    public class ClientGameRoomHolder : IGameRoom
    {
        private List<ulong> mInRoomRoleList = new List<ulong>();

        private CmpGameRoom mGameRoom = null;
        public CmpGameRoom gameRoom { get { return this.mGameRoom; } }

        private uint mRoomId;
        public uint roomId { get { return this.mRoomId; } }
        public void SetRoomId(uint v) { this.mRoomId = v; }

        private EGameRoomStatus mStatus;
        public EGameRoomStatus status { get { return this.mStatus; } }
        public void SetStatus(EGameRoomStatus v) { this.mStatus = v; }

        public ClientGameRoomHolder()
        {
        }

        ~ClientGameRoomHolder()
        {
        }

        /// <summary>
        /// Rebuilds and returns the same list instance on every call, one role id per player slot
        /// in slot order, so a caller that keeps an earlier result sees it overwritten.
        /// </summary>
        public List<ulong> GetRoleList()
        {
            this.mInRoomRoleList.Clear();

            for (int i = 0; i < this.mGameRoom.playerSlotCount; ++i)
            {
                CmpGameBoardAirBattle game_board_ = this.mGameRoom.GetGameBoard(i);
                this.mInRoomRoleList.Add(game_board_.roleId);
            }

            return this.mInRoomRoleList;
        }

        public void ResetGameRoom()
        {
            if (null != this.mGameRoom)
            {
                LogicSingleton<LogicCore>.Inst.ObjFactory.DestroyObject(this.mGameRoom.Obj);
            }

            {
                // A room is created even when none existed before, so this call also performs the
                // first creation.
                LogicObj game_room_obj = LogicSingleton<LogicCore>.Inst.ObjFactory.CreateObject("GameRoom", "", 0, 0);
                this.mGameRoom = game_room_obj.GetCmp<CmpGameRoom>();
            }
        }

        public void InitGameSceneImp(EGameRoomMode scene_mode, int cur_bd_index, ListEx<EGameBoardMode> mode_list, IBlockGameBoardEventSenderCreator sender_creator, DataVessel room_param, ListEx<DataVessel> player_data_list)
        {
            this.mGameRoom.InitGameScene(LogicSingleton<ClientLogicCore>.Inst.tileMapMgr, EGameType.XXL, scene_mode, cur_bd_index, mode_list, sender_creator, room_param, player_data_list, LogicSingleton<ClientLogicCore>.Inst.roomRule, LogicSingleton<ClientLogicCore>.Inst.roomUnitCfg, LogicSingleton<ClientLogicCore>.Inst.clientGlobal);
            CmpBlockPlayerData player_data = LogicSingleton<ClientLogicCore>.Inst.cmpPlayerData;
            // The player's properties are reset after the scene is set up, using the shared
            // ClientLogicCore player data.
            CmpBlockPlayerData.ResetProperty(player_data.roleData);

            // With event logging on, the local board also prints its events.
            if (LogicSingleton<DebugConfig>.Inst.EventLog)
            {
                LogicSingleton<ClientLogicCore>.Inst.GetLocalGameBoard().EnablePrint(true);
            }
        }

        public void ExitGameImp()
        {
            // The scene is exited before its object is destroyed.
            this.mGameRoom.ExitGameScene();
            LogicSingleton<LogicCore>.Inst.ObjFactory.DestroyObject(this.mGameRoom.Obj);
        }

        public void OnUpdateGame(long elapse_ms)
        {
            this.mGameRoom.UpdateGameScene(elapse_ms);
        }
    }
}
