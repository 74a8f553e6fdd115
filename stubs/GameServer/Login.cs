// Stand-in for the game's login server: ReqLogin2 -> AckLogin2 with a gate key and the gate's
// address. Any account may log in (it is a stand-in) but an empty one, and on channel "internal"
// one with an empty password: those get an error with a text key the client shows.
using System;
using JALNEDOR;

namespace GameServer
{
    public sealed class Login : Feature
    {
        readonly Random mRandom = new Random();

        public override void Register(Server server)
        {
            server.Login.MessageHandle.Add<ReqLogin2Msg>(ReqLogin2Msg.OpCode, (ss, req) =>
            {
                var ack = new AckLogin2Message { TextKey = "", Str1 = "", Str2 = "" };
                if (string.IsNullOrEmpty(req.Account) || (req.channelName == "internal" && string.IsNullOrEmpty(req.Pw)))
                {
                    ack.Err = 1;
                    ack.Message = "Account and password are needed.";
                    ack.TextKey = "LoginFailed";
                    Server.Log("login: refused '{0}' on '{1}'", req.Account, req.channelName);
                }
                else
                {
                    Account acc = server.GetAccount(LoginMsgUtil.MakeAccountToken(req.channelName, req.Account), req.Account);
                    acc.GateKey = (ulong)mRandom.NextInt64(1, long.MaxValue);
                    ack.GateKey = acc.GateKey;
                    ack.GateAddressList = server.GateAddress;
                    Server.Log("login: '{0}' (role {1}) goes to the gate {2}", acc.AT, acc.RoleId, server.GateAddress);
                }
                ss.SendMessage(ack);
            });
        }
    }
}
