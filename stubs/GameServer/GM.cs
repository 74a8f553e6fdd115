// Stand-in for the game server's GM commands (ReqGMCmd -> AckGMCmd with the result; the role again in
// NotifySyncProperty when a command changed it). A command is its first word; Commands maps it to
// what it does (other features may add theirs): the account and the words in, the result text out,
// null when the words are wrong. ResetCustomData gives the role a new role's custom data.
using System;
using System.Collections.Generic;
using ElnoNia;

namespace GameServer
{
    public sealed class GM : Feature
    {
        public static readonly Dictionary<string, Func<Account, string[], string>> Commands = new Dictionary<string, Func<Account, string[], string>>
        {
            ["ResetCustomData"] = (acc, words) =>
            {
                acc.Custom.CopyFrom(new Account(acc.AT, acc.Name, acc.RoleId).Custom);
                return "custom data reset";
            },
        };

        public override void Register(Server server)
        {
            server.On<ReqGMCmdMessage>((acc, req) =>
            {
                string[] words = (req.Cmd ?? "").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                Func<Account, string[], string> run;
                string result = words.Length > 0 && Commands.TryGetValue(words[0], out run) ? run(acc, words) : null;
                Server.Log("gm: '{0}' ran '{1}': {2}", acc.AT, req.Cmd, result ?? "refused");
                server.Send(acc, new AckGMCmdMessage { ReqAffairId = req.ReqAffairId, Cmd = req.Cmd ?? "", AT = acc.AT, RoleId = acc.RoleId, Result = result == null ? 1 : 0, ResultMsg = result ?? "unknown command", DVData1 = new byte[0], DVData2 = new byte[0] });
                if (result != null) server.Send(acc, new NotifySyncPropertyMessage { RoleId = acc.RoleId, AvatarData = acc.AvatarData(), InRoomData = new byte[0] });
            });
        }
    }
}
