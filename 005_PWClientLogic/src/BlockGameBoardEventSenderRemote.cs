using JALNEDOR;
using ElnoNia;
using CyroZa;
using GarteVik;

namespace PWClientLogic
{
    /// <summary>
    /// Picks the board event sender. Local boards use the local arbiter only in no-network mode and
    /// otherwise send remotely. Dummy and unknown modes get the dummy sender.
    /// </summary>
    public class BlockGameBoardEventSenderCreator : CyroZa.LogicSingleton<BlockGameBoardEventSenderCreator>, IBlockGameBoardEventSenderCreator
    {
        public BlockGameBoardEventSender Create(EGameBoardMode board_mode, CmpGameBoardAirBattle cmp_board)
        {
            switch (board_mode)
            {
                case EGameBoardMode.Local:
                    if (LogicSingleton<DebugConfig>.Inst.NoNetwork)
                        return new BlockGameBoardEventSenderLocal(LogicSingleton<ClientLogicCore>.Inst.localArbiter, LogicSingleton<ClientLogicCore>.Inst.clientGameRoom.gameRoom, cmp_board);
                    return new BlockGameBoardEventSenderRemote(cmp_board);

                case EGameBoardMode.Dummy:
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
