using JALNEDOR;
using ElnoNia;
using CyroZa;
using GarteVik;

namespace PWClientLogic
{
    public class ClientBattleRoomRule
    {
        /// <summary>
        /// One shared settings instance is cleared and refilled on each call. A result stays valid
        /// only until the next Make call.
        /// </summary>
        static DataVessel sBattleSettings = new DataVessel(false, null);

        // room level single player
        public static DataVessel MakeBattleSettingsForSinglePlayer(int level)
        {
            // Room mode follows NoNetwork: PVELocal with no network, SingleOnline otherwise.
            EGameRoomMode room_mode = EGameRoomMode.SingleOnline;
            if (LogicSingleton<DebugConfig>.Inst.NoNetwork)
                room_mode = EGameRoomMode.PVELocal;
            else
                room_mode = EGameRoomMode.SingleOnline;

            sBattleSettings.Clear(false);
            sBattleSettings.VarSetInt("LevelId", level);
            sBattleSettings.VarSetInt("RoomMode", (int)room_mode);
            sBattleSettings.VarSetInt("RoomBonusType", 0);
            // One player under the Single rule. The duration and goal score are set so large
            // that in practice they never end a match.
            sBattleSettings.VarSetInt("RoomMaxPlayerCount", 1);
            sBattleSettings.VarSetInt("GameRule", (int)EGameRule.Single);            
            sBattleSettings.VarSetLong("RoomMaxDurationMS", 999999000L);
            sBattleSettings.VarSetLong("RoomGoalScore", 999999000L);
            return sBattleSettings;
        }

        // room level multi players
        public static DataVessel MakeBattleSettingsForMultiPlayers()
        {
            // Returns an empty settings vessel.
            sBattleSettings.Clear(false);

            return sBattleSettings;
        }
    }
}
