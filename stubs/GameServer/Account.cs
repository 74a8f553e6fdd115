// Stand-in for the game server's player records: one account, kept in memory while the server
// runs. Its role is the "role" table row the client reads (schema tn.role_def), with the custom
// data that travels Base64 in its CustomData column (with the goods it bought, tn.rmb_buy_history),
// and its order forms (tn.order_form_def).
// A new role takes the values of Tables/NewRole.txt: vars named after a role column set that
// column, the others go into the custom data. The server's --new-role "Var=value,..." replaces some.
using System;
using System.Collections.Generic;
using CyroZa;
using ElnoNia;
using JALNEDOR;

namespace GameServer
{
    public sealed class Account
    {
        public readonly string AT;
        public readonly string Name;
        public ulong GateKey;
        public ISession Session;
        public readonly DataVessel Role;
        public readonly DataVessel Custom = new DataVessel();
        public readonly DataVessel OrderForm = new DataVessel();
        // Start values for new roles over those of NewRole.txt: "Var=value,Var=value".
        public static string NewRole = "";

        public Account(string at, string name, ulong role_id)
        {
            AT = at;
            Name = name;
            Role = new DataVessel();
            Role.TableAdd(tn.role, tn.role_def);
            Role.TableRowInsertEmpty(tn.role, 0);
            Role.TableFieldSetULong("role", 0, "Id", role_id);
            Role.TableFieldSetStr("role", 0, "AccountToken", at);
            Role.TableFieldSetStr("role", 0, "Nick", name);
            Role.TableFieldSetStr("role", 0, "CreateTime", TimeUtil.DateTimeToDBString(DateTime.Now));
            DataVessel defaults = Tables.Load("NewRole");
            foreach (string set in NewRole.Split(',', StringSplitOptions.RemoveEmptyEntries))
            {
                string[] nv = set.Split('=');
                defaults.VarSetValue(nv[0], new XVar(defaults.VarGetType(nv[0]), nv[1]));
            }
            var columns = new HashSet<string>();
            for (int c = 0; c < Role.TableGetColCount("role"); c++) columns.Add(Role.TableGetColName("role", c));
            var names = new List<string>();
            defaults.VarGetAllNames(names);
            foreach (string n in names)
            {
                if (columns.Contains(n)) Role.TableFieldSet("role", 0, n, defaults.VarGet(n));
                else Custom.VarSetValue(n, defaults.VarGet(n));
            }
            OrderForm.TableAdd(tn.order_form, tn.order_form_def);
            Custom.TableAdd(tn.rmb_buy_history, tn.rmb_buy_history_def);
        }

        public ulong RoleId { get { return Role.TableFieldGetULong("role", 0, "Id"); } }

        public long Get(string column) { return CmpBlockPlayerData.GetProperty(Role, column); }

        // The role as AckEnterGame / NotifySyncProperty carry it: the DV with the custom data inside.
        public byte[] AvatarData()
        {
            Role.TableFieldSetStr("role", 0, "CustomData", Convert.ToBase64String(Custom.SaveToBinary()));
            return DirtyData.SaveDataVesselToBytes(Role);
        }
    }
}
