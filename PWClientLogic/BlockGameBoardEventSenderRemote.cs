using JALNEDOR;
using ElnoNia;
using CyroZa;
using GarteVik;

namespace PWClientLogic
{
    /// <summary>
    /// Picks the board event sender. The local player's (Motivate) board uses the local arbiter only
    /// in no-network mode and otherwise sends remotely. Viewer and unknown modes get the dummy sender.
    /// </summary>
    public class BlockGameBoardEventSenderCreator : CyroZa.LogicSingleton<BlockGameBoardEventSenderCreator>, IBlockGameBoardEventSenderCreator
    {
        public BlockGameBoardEventSender Create(EGameBoardMode board_mode, CmpGameBoardAirBattle cmp_board)
        {
            switch (board_mode)
            {
                case EGameBoardMode.Motivate:
                    if (LogicSingleton<DebugConfig>.Inst.NoNetwork)
                        return new BlockGameBoardEventSenderLocal(LogicSingleton<ClientLogicCore>.Inst.localArbiter, LogicSingleton<ClientLogicCore>.Inst.clientGameRoom.gameRoom, cmp_board);
                    return new BlockGameBoardEventSenderRemote(cmp_board);

                case EGameBoardMode.Viewer:
                    return new BlockGameBoardEventSenderDummy();
            }

            return new BlockGameBoardEventSenderDummy();
        }
    }

    public class BlockGameBoardEventSenderCreatorDummy : CyroZa.LogicSingleton<BlockGameBoardEventSenderCreatorDummy>, IBlockGameBoardEventSenderCreator
    {
        public ElnoNia.BlockGameBoardEventSender Create(EGameBoardMode board_mode, CmpGameBoardAirBattle cmp_board)
        {
            return new BlockGameBoardEventSenderDummy();
        }
    }

}
