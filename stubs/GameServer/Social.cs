// Stand-in for the game server's social side: the ranking (ReqGetRankData: the accounts it knows,
// by gold, coupons or warheads), the player's profile (ReqSetNick, ReqSetSignature, ReqSetPortrait:
// one of Tables/FixedPortraitList), what the client's debug keys send (ReqSetBaseDebugConfig and the
// GM commands below), and the operator's pushes on standard input:
//   notify <text>      an LED line (NotifyGameNotify) to every player online
//   shutdown <sec>     the pre-shutdown hint (NotifyPreShutdown and an LED line) to every player
//                      online, and to each that enters before the time is up; then the server stops
// GM commands (GM.Commands, on the sender's account):
//   SetProperty <gold> <warheads> <coupons> <vip level>   sets them (the VIP level by the recharge sum)
//   test_recharge <name> <cents>                          sets the recharge sum
//   test_inform0, test_inform1                            the LED line "Test inform <n>" to everyone
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using CyroZa;
using ElnoNia;

namespace GameServer
{
    public sealed class Social : Feature
    {
        DateTime mShutdownAt = DateTime.MaxValue;

        public override void Register(Server server)
        {
            server.On<ReqGetRankDataMessage>((acc, req) =>
            {
                var ack = new AckGetRankDataMessage { ClientAfid = req.ClientAfid, KeyFn = req.KeyFn ?? "" };
                var dv = new DataVessel();
                if (ack.KeyFn == "Gold" || ack.KeyFn == "Coupon" || ack.KeyFn == "Bomb")
                {
                    string table = ack.KeyFn + "Rank";
                    dv.TableAdd(table, "Nick:s,Portrait:s," + ack.KeyFn + ":ll");
                    foreach (Account a in server.Accounts.Values.OrderByDescending(a => a.Get(ack.KeyFn)))
                    {
                        int row = dv.TableGetRowCount(table);
                        dv.TableRowInsertEmpty(table, row);
                        dv.TableFieldSetStr(table, row, "Nick", a.Role.TableFieldGetStr("role", 0, "Nick"));
                        dv.TableFieldSetStr(table, row, "Portrait", a.Role.TableFieldGetStr("role", 0, "Portrait"));
                        dv.TableFieldSetLong(table, row, ack.KeyFn, a.Get(ack.KeyFn));
                    }
                }
                else ack.Err = 1;
                ack.ResDVData = dv.SaveToBinary();
                server.Send(acc, ack);
                Server.Log("rank: '{0}' asked for the '{1}' ranking: {2}", acc.AT, ack.KeyFn, ack.Err == 0 ? dv.TableGetRowCount(ack.KeyFn + "Rank") + " rows" : "no such ranking");
            });
            server.On<ReqSetNickMessage>((acc, req) =>
            {
                var ack = new AckSetNickMessage { NickName = req.NickName ?? "", ErrTextKey = "" };
                if (string.IsNullOrWhiteSpace(ack.NickName))
                {
                    ack.Error = 1;
                    ack.ErrTextKey = "SetNickEmpty";
                }
                else SetRole(server, acc, "Nick", ack.NickName);
                server.Send(acc, ack);
                Server.Log("profile: '{0}' {1} the nick '{2}'", acc.AT, ack.Error == 0 ? "took" : "was refused", ack.NickName);
            });
            server.On<ReqSetSignatureMessage>((acc, req) =>
            {
                SetRole(server, acc, "Signature", req.Signature ?? "");
                server.Send(acc, new AckSetSignatureMessage { Signature = req.Signature ?? "", ErrTextKey = "" });
                Server.Log("profile: '{0}' set the signature '{1}'", acc.AT, req.Signature);
            });
            server.On<ReqSetPortraitMessage>((acc, req) =>
            {
                DataVessel fixedList = Tables.Load("FixedPortraitList");
                var ack = new AckSetPortraitMessage { Portrait = req.Portrait ?? "", ErrTextKey = "" };
                bool known = false;
                for (int i = 0; i < fixedList.TableGetRowCount("FixedPortraitList"); i++)
                    known |= fixedList.TableFieldGetStr("FixedPortraitList", i, "Url") == ack.Portrait;
                if (known) SetRole(server, acc, "Portrait", ack.Portrait);
                else
                {
                    ack.Error = 1;
                    ack.ErrTextKey = "SetPortraitFail";
                }
                server.Send(acc, ack);
                Server.Log("profile: '{0}' {1} the portrait '{2}'", acc.AT, known ? "took" : "was refused", ack.Portrait);
            });
            server.On<ReqSetBaseDebugConfigMessage>((acc, req) =>
            {
                Server.Log("debug: '{0}' set login log {1}, db log {2}, net log {3}, heartbeat log {4}, dev mode {5}, client messages {6}{7}", acc.AT, req.OpenLoignLog, req.OpenDBLog,
                    req.OpenNetLog, req.OpenHBLog, req.DevMode, req.LogClientMessage, req.PrintNetWorkStatus ? "; players online: " + Online(server).Count() : "");
                server.Send(acc, new AckSetBaseDebugConfigMessage());
            });
            GM.Commands["SetProperty"] = (acc, words) =>
            {
                if (words.Length < 5) return null;
                acc.Role.TableFieldSetLong("role", 0, "Gold", Number(words, 1));
                acc.Role.TableFieldSetLong("role", 0, "Bomb", Number(words, 2));
                acc.Role.TableFieldSetLong("role", 0, "Coupon", Number(words, 3));
                // The recharge sum (cents) of the highest VIP level up to the one asked for.
                DataVessel vip = Tables.Load("VipCfg");
                int level = 0;
                long yuan = 0;
                for (int i = 0; i < vip.TableGetRowCount("VipCfg"); i++)
                    if (vip.TableFieldGetInt("VipCfg", i, "VipLevel") <= Number(words, 4))
                    {
                        level = vip.TableFieldGetInt("VipCfg", i, "VipLevel");
                        yuan = vip.TableFieldGetLong("VipCfg", i, "YuanMini");
                    }
                acc.Role.TableFieldSetLong("role", 0, "RechargeSum", yuan * 100);
                return string.Format("gold {0}, warheads {1}, coupons {2}, VIP {3}", Number(words, 1), Number(words, 2), Number(words, 3), level);
            };
            GM.Commands["test_recharge"] = (acc, words) =>
            {
                if (words.Length < 3) return null;
                acc.Role.TableFieldSetLong("role", 0, "RechargeSum", Number(words, 2));
                return "recharge sum " + Number(words, 2) + " cents";
            };
            GM.Commands["test_inform0"] = (acc, words) => "LED line to " + Notify(server, EGameNotifyType.System, "Test inform 0") + " online";
            GM.Commands["test_inform1"] = (acc, words) => "LED line to " + Notify(server, EGameNotifyType.System, "Test inform 1") + " online";

            server.Commands["notify"] = text => Notify(server, EGameNotifyType.System, text);
            server.Commands["shutdown"] = arg =>
            {
                int sec;
                if (!int.TryParse(arg, out sec) || sec < 0)
                {
                    Server.Log("shutdown <seconds>");
                    return;
                }
                mShutdownAt = DateTime.Now.AddSeconds(sec);
                foreach (Account a in Online(server)) PreShutdown(server, a);
                Server.Log("shutdown: the server stops in {0} s", sec);
                Task.Delay(sec * 1000).ContinueWith(_ =>
                {
                    Server.Log("shutdown: the server stops");
                    Environment.Exit(0);
                });
            };
            // A player entering while a shutdown is under way hears of it once in the lobby.
            server.ClientReady += acc =>
            {
                if (mShutdownAt != DateTime.MaxValue)
                    Task.Delay(1000).ContinueWith(_ => PreShutdown(server, acc), TaskScheduler.FromCurrentSynchronizationContext());
            };
        }

        static IEnumerable<Account> Online(Server server)
        {
            return server.Accounts.Values.Where(a => a.Session != null && a.Session.IsValid);
        }

        // Changes a role column and sends the client its role again.
        static void SetRole(Server server, Account acc, string column, string value)
        {
            acc.Role.TableFieldSetStr("role", 0, column, value);
            Sync(server, acc);
        }

        static void Sync(Server server, Account acc)
        {
            server.Send(acc, new NotifySyncPropertyMessage { RoleId = acc.RoleId, AvatarData = acc.AvatarData(), InRoomData = new byte[0] });
        }

        static int Notify(Server server, EGameNotifyType type, string text)
        {
            int count = 0;
            foreach (Account a in Online(server))
            {
                server.Send(a, new NotifyGameNotifyMessage { NotifyType = type, Nick = "", TextKey = text });
                count++;
            }
            Server.Log("notify: '{0}' to {1} online", text, count);
            return count;
        }

        void PreShutdown(Server server, Account acc)
        {
            string text = string.Format("The server stops in {0} s. Please log in again later.", Math.Max(0, (int)(mShutdownAt - DateTime.Now).TotalSeconds));
            server.Send(acc, new NotifyPreShutdownMessage { ReqStopFire = true, ReqEndBattle = true, Text = text });
            server.Send(acc, new NotifyGameNotifyMessage { NotifyType = EGameNotifyType.PreShutDown, Nick = "", TextKey = text });
            Server.Log("shutdown: told '{0}': {1}", acc.AT, text);
        }

        static long Number(string[] args, int i)
        {
            Match m = i < args.Length ? Regex.Match(args[i], "^-?\\d+") : Match.Empty;
            return m.Success ? long.Parse(m.Value) : 0;
        }
    }
}
