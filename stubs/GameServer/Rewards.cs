// Stand-in for the game server's rewards, each granting its items to the role and pushing the role
// (NotifySyncProperty) before its ack:
// - daily sign-in (ReqSignInDaily): once a calendar day, the SignInDaily row at the role's
//   ContinuousSignInCount (the day the client offers), then the count goes up and
//   LastContinuousSignInTime is now; refused on the same day or past the last row;
// - rescue gold (ReqRescueGold): the VIP level's RescueNumber while the gold is under
//   Tables/Rescue.txt's MaxGoldToRescue, GetRescueGoldMaxCount times a day
//   (ContinuouseGetRescueGoldCount, GetRescueGoldLastReqTime);
// - prize wheel (ReqRoulette): a slot drawn by the Roulette table's Weight column, counted in the
//   role's RouletteInDay (up to RouletteInDayMax a day), then in RoulettePersist (up to
//   RoulettePersistMax), as the client's AllowRouletteCheck allows.
using System;
using System.Collections.Generic;
using CyroZa;
using ElnoNia;
using JALNEDOR;

namespace GameServer
{
    public sealed class Rewards : Feature
    {
        readonly Random mRandom = new Random();
        readonly DataVessel mSignIn = Tables.Load("SignInDaily");
        readonly DataVessel mRoulette = Tables.Load("Roulette");
        readonly DataVessel mVipCfg = Tables.Load("VipCfg");
        readonly DataVessel mRescue = Tables.Load("Rescue");
        // The day of each role's last spin: RouletteInDay counts from 0 again on a new day.
        readonly Dictionary<Account, DateTime> mSpinDay = new Dictionary<Account, DateTime>();

        public override void Register(Server server)
        {
            server.On<ReqSignInDailyMessage>((acc, req) => server.Send(acc, SignIn(server, acc)));
            server.On<ReqRescueGoldMessage>((acc, req) => server.Send(acc, Rescue(server, acc)));
            server.On<ReqRouletteMessage>((acc, req) => server.Send(acc, Roulette(server, acc)));
        }

        AckSignInDailyMessage SignIn(Server server, Account acc)
        {
            var ack = new AckSignInDailyMessage { ErrTextKey = "" };
            int count = acc.Custom.VarGetInt("ContinuousSignInCount", 0);
            DateTime last = TimeUtil.DBStringToDateTime(acc.Custom.VarGetStr("LastContinuousSignInTime"));
            if (last.Date == DateTime.Now.Date || count >= mSignIn.TableGetRowCount("SignInDaily"))
            {
                ack.Error = 1;
                ack.ErrTextKey = last.Date == DateTime.Now.Date ? "SignInDailyTaken" : "SignInDailyDone";
                Server.Log("sign-in: '{0}' refused ({1}), day {2}", acc.AT, ack.ErrTextKey, count);
                return ack;
            }
            string items = mSignIn.TableFieldGetStr("SignInDaily", count, "Items");
            Grant(acc, items);
            CmpBlockPlayerData.Property_CfgToArray(items, ack.Bonus);
            acc.Custom.VarSetInt("ContinuousSignInCount", count + 1);
            acc.Custom.VarSetStr("LastContinuousSignInTime", TimeUtil.DateTimeToDBString(DateTime.Now));
            Sync(server, acc);
            Server.Log("sign-in: '{0}' signed in day {1}: {2}, gold {3}", acc.AT, count + 1, items, acc.Get("Gold"));
            return ack;
        }

        AckRescueGoldMessage Rescue(Server server, Account acc)
        {
            var ack = new AckRescueGoldMessage { RoleId = acc.RoleId, ErrTextKey = "" };
            if (TimeUtil.DBStringToDateTime(acc.Custom.VarGetStr("GetRescueGoldLastReqTime")).Date != DateTime.Now.Date)
                acc.Custom.VarSetInt("ContinuouseGetRescueGoldCount", 0);
            int count = acc.Custom.VarGetInt("ContinuouseGetRescueGoldCount", 0);
            int max = acc.Custom.VarGetInt("GetRescueGoldMaxCount", 0);
            ack.MaxReqCount = (short)max;
            if (acc.Get("Gold") >= mRescue.VarGetLong("MaxGoldToRescue", 0))
                ack.ErrTextKey = "RescueTipsPanel3_01";
            else if (count >= max)
                ack.ErrTextKey = "RescueTipsPanel3_02";
            if (ack.ErrTextKey != "")
            {
                ack.Error = 1;
                ack.CurReqCount = (short)count;
                Server.Log("rescue: '{0}' refused ({1}), gold {2}, {3}/{4} today", acc.AT, ack.ErrTextKey, acc.Get("Gold"), count, max);
                return ack;
            }
            ack.GotGold = CmpBlockPlayerData.Vip_GetRescureGold(mVipCfg, CmpBlockPlayerData.Vip_GetLevelImp(acc.Role, mVipCfg));
            CmpBlockPlayerData.ChangeProperty(acc.Role, "Gold", ack.GotGold, true, false);
            ack.CurReqCount = (short)(count + 1);
            acc.Custom.VarSetInt("ContinuouseGetRescueGoldCount", count + 1);
            acc.Custom.VarSetStr("GetRescueGoldLastReqTime", TimeUtil.DateTimeToDBString(DateTime.Now));
            Sync(server, acc);
            Server.Log("rescue: '{0}' got {1} gold ({2}/{3} today), gold {4}", acc.AT, ack.GotGold, count + 1, max, acc.Get("Gold"));
            return ack;
        }

        AckRouletteMessage Roulette(Server server, Account acc)
        {
            var ack = new AckRouletteMessage { ErrTextKey = "", GetItem = "" };
            DateTime day;
            if (!mSpinDay.TryGetValue(acc, out day) || day != DateTime.Now.Date)
                acc.Role.TableFieldSetInt("role", 0, "RouletteInDay", 0);
            ERouletteFail fail = CmpBlockPlayerData.AllowRouletteCheckImp(acc.Role, acc.Custom, mRoulette, null, false);
            if (fail != ERouletteFail.Null)
            {
                ack.Error = (int)fail;
                ack.ErrTextKey = "RouletteCountExhaust";
                Server.Log("roulette: '{0}' refused ({1})", acc.AT, fail);
                return ack;
            }
            string counter = acc.Role.TableFieldGetInt("role", 0, "RouletteInDay") < acc.Custom.VarGetInt("RouletteInDayMax", 0) ? "RouletteInDay" : "RoulettePersist";
            int spins = acc.Role.TableFieldGetInt("role", 0, counter) + 1;
            acc.Role.TableFieldSetInt("role", 0, counter, spins);
            mSpinDay[acc] = DateTime.Now.Date;
            int rows = mRoulette.TableGetRowCount("Roulette"), row = 0;
            int sum = 0;
            for (int i = 0; i < rows; i++) sum += mRoulette.TableFieldGetInt("Roulette", i, "Weight");
            int draw = mRandom.Next(sum);
            while (draw >= mRoulette.TableFieldGetInt("Roulette", row, "Weight"))
                draw -= mRoulette.TableFieldGetInt("Roulette", row++, "Weight");
            ack.HitIndex = mRoulette.TableFieldGetInt("Roulette", row, "Index");
            ack.GetItem = mRoulette.TableFieldGetStr("Roulette", row, "ItemList");
            Grant(acc, ack.GetItem);
            Sync(server, acc);
            Server.Log("roulette: '{0}' hit slot {1}: {2} ({3} {4}), gold {5}", acc.AT, ack.HitIndex, ack.GetItem, counter, spins, acc.Get("Gold"));
            return ack;
        }

        // Adds the items of a "Name,count;Name,count" list to the role's columns of those names.
        static void Grant(Account acc, string items)
        {
            var dic = new Dictionary<string, long>();
            CmpBlockPlayerData.Property_CfgToDic(items, dic);
            foreach (var kv in dic) CmpBlockPlayerData.ChangeProperty(acc.Role, kv.Key, kv.Value, true, false);
        }

        static void Sync(Server server, Account acc)
        {
            server.Send(acc, new NotifySyncPropertyMessage { RoleId = acc.RoleId, AvatarData = acc.AvatarData(), InRoomData = new byte[0] });
        }
    }
}
