// Stand-in for the game's gate: ReqEnterGame (the account token and the gate key from the login)
// -> AckEnterGame with the role, then ReqClientReady -> the ClientReady pushes -> AckClientReady.
// The client enters the lobby (GSNodeId 0), or returns to its battle while that runs (GSNodeId 1).
using JALNEDOR;

namespace GameServer
{
    public sealed class Gate : Feature
    {
        public override void Register(Server server)
        {
            server.Gate.MessageHandle.Add<ReqEnterGameMessage>(ReqEnterGameMessage.OpCode, (ss, req) =>
            {
                Account acc;
                if (req.AT == null || !server.Accounts.TryGetValue(req.AT, out acc) || acc.GateKey == 0 || acc.GateKey != req.GateKey)
                {
                    Server.Log("gate: '{0}' came with a wrong gate key", req.AT);
                    ss.SendMessage(new AckEnterGameMessage { Err = 1, Message = "LoginFailed", AvatarDatta = new byte[0] });
                    return;
                }
                acc.GateKey = 0;
                server.Bind(acc, ss);
                bool in_battle = server.Get<Battle>().Running(acc);
                Server.Log("gate: '{0}' entered the game: nick '{1}', gold {2}, coupon {3}{4}", acc.AT, acc.Role.TableFieldGetStr("role", 0, "Nick"), acc.Get("Gold"), acc.Get("Coupon"), in_battle ? ", in a battle" : "");
                ss.SendMessage(new AckEnterGameMessage { AvatarDatta = acc.AvatarData(), GSNodeId = (ushort)(in_battle ? 1 : 0) });
            });
            server.Gate.MessageHandle.Add<ReqClientReadyMessage>(ReqClientReadyMessage.OpCode, (ss, req) =>
            {
                Account acc = server.Find(ss);
                if (acc == null)
                {
                    ss.SendMessage(new AckClientReadyMessage { Err = 1, Message = "LoginFailed" });
                    return;
                }
                server.RaiseClientReady(acc);
                ss.SendMessage(new AckClientReadyMessage());
                Server.Log("gate: '{0}' is ready, in the lobby", acc.AT);
            });
        }
    }
}
