/*
 * Checks that ending a battle sends the game-over record to the game server. After logging in and
 * loading a one-cell battle, the test plays the game server through the rig's gate: it answers the
 * client's start-scene request with a start ack and one server tick bucket for tick 9, then sends
 * the init message for a single-player room. The board is resumed and run until tick 9, the end of
 * the battle is requested, and the shell messages collected in ToGS are decoded until a game-over
 * record appears.
 */
using System.Linq;
using CyroZa;
using ElnoNia;
using JALNEDOR;
using PWClientLogic;
using Xunit;

namespace AirBattle.Tests
{
    [Collection("ElnoLogic")]
    public class ClientSenderTests
    {
        [Fact]
        public void TheBattleBoardsGameOverReachesTheGameServerWithItsFields()
        {
            using (var rig = new ClientRig())
            {
                rig.LogInToLobby();
                // the channel's coupon rate
                rig.LoadOneCellBattle();
                // This declares a one-column table with a single empty row, then sets the rate on
                // row 0.
                rig.Logic.channelSetting.TableAdd("ChannelSettingCfg", "CouponRate:f");
                rig.Logic.channelSetting.TableRowInsertEmpty("ChannelSettingCfg", 0);
                // The rate is built from the string "0.3" through dfloat's explicit conversion.
                rig.Logic.channelSetting.TableFieldSetFloat("ChannelSettingCfg", 0, "CouponRate", (IntMath.dfloat)"0.3");

                // the game server: a one-player room; when the client starts the scene, input up to tick 9
                rig.OnGateShell = (ss, shell) =>
                {
                    // Only the start-scene request is answered; any other shell sent to the gate
                    // is ignored.
                    if (shell.L2Opcode != ReqStartGameSceneMessage.OpCode) return;
                    rig.SendToClient(new AckStartGameSceneMessage { SrcTailTick = -1 });
                    var input = new TickBucketInput();
                    // This is server input for RoleId at tick 9 with an empty event list, the same
                    // tick the board is run to below.
                    input.Set(TickBucketInputType.Srv, false, rig.RoleId, 9, 0, new ListEx<RecordEvent>());
                    var buf = new DynamicBuffer(64, 4096);
                    input.write(buf);
                    rig.SendToClient(new NotifyTickBucketInputMessage { TickBucketInputData = buf.ToBytes() });
                };
                var init = new NotifyInitGameSceneMessage { RoomId = 5 };
                init.StartBean.GameSceneMode = EGameRoomMode.SingleOnline;
                // The room parameters for one player are stored as DataVessel bytes, as the
                // player's avatar data is below.
                init.StartBean.mRoomParam = DirtyData.SaveDataVesselToBytes(ClientBattleRoomRule.MakeBattleSettingsForSinglePlayer(1));
                init.StartBean.mBeanList.Add(new PlayerBriefBean { RoleId = rig.RoleId, AvatarData = DirtyData.SaveDataVesselToBytes(rig.Logic.cmpPlayerData.roleData) });
                init.RoleList.Add(rig.RoleId);
                rig.SendToClient(init);

                // the battle panel resumes the board once the game goes
                rig.Until(() => rig.LastEvent(EGameEvent.OnNotifyStartGameScene) != null);
                var board = rig.Logic.GetLocalGameBoard();
                board.ResumeGame();
                // The test waits until the board reaches the tick where the server's input ends.
                rig.Until(() => board.curTick == 9);
                // "Quit" becomes the reason checked in the game-over record.
                rig.Logic.ReqEndBattle("Quit");

                RecordEventGameOver over = null;
                // Each frame decodes every collected shell again: each one becomes a message by
                // its opcode, submit-input messages give up their event box, and the wait ends at
                // the first game-over record.
                rig.Until(() => (over = rig.ToGS.Select(m => FxMessageExtends.ToMessage(m.L2Opcode, m.L2MsgBytes, 0, m.L2MsgBytes.Length))
                    .OfType<ReqSubmitTickBucketInputMessage>().Select(r => RecordEvent.FromBox(r.EventBox)).OfType<RecordEventGameOver>().FirstOrDefault()) != null);
                // The four fields are compared as one array so a failure shows all of them at
                // once; the board index is a short and must be 0.
                Assert.Equal(new object[] { rig.RoleId, "Quit", 9, (short)0 }, new object[] { over.RoleId, over.TheReason, over.Tick, over.mBoardIndex });
            }
        }
    }
}
