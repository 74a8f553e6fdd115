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
                // a one-cell map, one level, the player's fighter, one room rule, no room unit rows, the channel's coupon rate
                rig.Texts["AirMap"] = "<map orientation='orthogonal' width='1' height='1' tilewidth='32' tileheight='32'><tileset firstgid='1' source='Scene.tsx'/>"
                    + "<layer name='Ground' width='1' height='1'><data encoding='base64'>AQAAAA==</data></layer></map>";
                rig.Texts["Scene"] = "<tileset name='Scene' tilewidth='32' tileheight='32' columns='1'><image source='s.png' width='32' height='32'/></tileset>";
                LogicSingleton<GlobalCfg>.Inst.LoadFromFile("<Config><MapName Value='AirMap'/><MaxUnitCountInScene Value='20'/></Config>");
                LevelCfg.ReadCfgFile("<Config><Level LevelId='1' PlayerPrefabList='p' BulletPrefabList='b'/></Config>", "/Config/Level");
                UnitCfg.ReadCfgFile("<Config><Unit UnitID='FighterOfPlayer' UnitType='Army' CampType='Player' MoveMode='2' HitRadius='0.5' MoveSpeed='3' StoreCount='1' CarpetSize='1,1' CollisionSize='1,1'/></Config>", "/Config/Unit");
                rig.Logic.roomRule.TableAdd("RoomRule", "RoomLevel:i,MultipleList:s,FitMinFireSec:i");
                rig.Logic.roomRule.TableRowInsert("RoomRule", 0, 1, "10,50", 90);
                rig.Logic.roomUnitCfg.TableAdd("RoomUnitCfg", "RoomLevel:i,UnitID:s,Level:i,ArmorMin:i,ArmorMax:i,HitDownRate:d");
                rig.Logic.channelSetting.TableAdd("ChannelSettingCfg", "CouponRate:f");
                rig.Logic.channelSetting.TableRowInsertEmpty("ChannelSettingCfg", 0);
                rig.Logic.channelSetting.TableFieldSetFloat("ChannelSettingCfg", 0, "CouponRate", (IntMath.dfloat)"0.3");

                // the game server: a one-player room; when the client starts the scene, input up to tick 9
                rig.OnGateShell = (ss, shell) =>
                {
                    if (shell.L2Opcode != ReqStartGameSceneMessage.OpCode) return;
                    rig.SendToClient(new AckStartGameSceneMessage { SrcTailTick = -1 });
                    var input = new TickBucketInput();
                    input.Set(TickBucketInputType.Srv, false, rig.RoleId, 9, 0, new ListEx<RecordEvent>());
                    var buf = new DynamicBuffer(64, 4096);
                    input.write(buf);
                    rig.SendToClient(new NotifyTickBucketInputMessage { TickBucketInputData = buf.ToBytes() });
                };
                var init = new NotifyInitGameSceneMessage { RoomId = 5 };
                init.StartBean.GameSceneMode = EGameRoomMode.SingleOnline;
                init.StartBean.mRoomParam = DirtyData.SaveDataVesselToBytes(ClientBattleRoomRule.MakeBattleSettingsForSinglePlayer(1));
                init.StartBean.mBeanList.Add(new PlayerBriefBean { RoleId = rig.RoleId, AvatarData = DirtyData.SaveDataVesselToBytes(rig.Logic.cmpPlayerData.roleData) });
                init.RoleList.Add(rig.RoleId);
                rig.SendToClient(init);

                // the battle panel resumes the board once the game goes
                rig.Until(() => rig.LastEvent(EGameEvent.OnNotifyStartGameScene) != null);
                var board = rig.Logic.GetLocalGameBoard();
                board.ResumeGame();
                rig.Until(() => board.curTick == 9);
                rig.Logic.ReqEndBattle("Quit");

                RecordEventGameOver over = null;
                rig.Until(() => (over = rig.ToGS.Select(m => FxMessageExtends.ToMessage(m.L2Opcode, m.L2MsgBytes, 0, m.L2MsgBytes.Length))
                    .OfType<ReqSubmitTickBucketInputMessage>().Select(r => RecordEvent.FromBox(r.EventBox)).OfType<RecordEventGameOver>().FirstOrDefault()) != null);
                Assert.Equal(new object[] { rig.RoleId, "Quit", 9, (short)0 }, new object[] { over.RoleId, over.TheReason, over.Tick, over.mBoardIndex });
            }
        }
    }
}
