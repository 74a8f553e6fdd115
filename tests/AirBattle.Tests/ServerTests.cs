using GameServer;
using PWClientLogic;
using Xunit;

namespace AirBattle.Tests
{
    // The jobs that need the game server, against its stand-in (stubs/GameServer).
    [Collection("ElnoLogic")]
    public class ServerTests
    {
        // J2: the login page's TryLogin goes through the login server and the gate to the Lobby,
        // with the role the server keeps for the account as the current player.
        [Fact]
        public void LoginReachesTheLobbyWithTheServersRole()
        {
            using (var rig = new ClientRig())
            using (var server = new Server("127.0.0.1:0", "127.0.0.1:0"))
            {
                rig.Logic.SetMyLoginAddress(server.LoginAddress);
                rig.LogInToLobby();
                Account acc = server.Accounts["internal:pilot"];
                Assert.Equal(LogicStageLobby.StateId, rig.Stage);
                Assert.Equal(acc.RoleId, rig.Logic.curRoleId);
                Assert.Equal("pilot", rig.Logic.curNick);
                Assert.Equal(acc.Get("Gold"), rig.Logic.GetGold());
                Assert.Equal(acc.Get("Coupon"), rig.Logic.GetCoupon());
            }
        }
    }
}
