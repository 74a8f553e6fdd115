// Stand-in for the game server's config tables: each Tables/<Name>.txt (built into the program) is
// one DataVessel, as the client reads it from a message:
//   var <Name> <type> <value>          a variable (types as in the DV schemas: b i u ll ull f d s)
//   table <Name> <Col:type,Col:type>   a table; the lines after it are its rows, fields split by '|'
// '#' starts a comment line; a missing field is the type's zero. A field "file:<path>" names a file
// shipped beside the program (e.g. file:Portraits/1.png) and becomes its file:// URL.
using System;
using System.Collections.Generic;
using System.IO;
using CyroZa;

namespace GameServer
{
    public static class Tables
    {
        static readonly Dictionary<string, byte[]> sCache = new Dictionary<string, byte[]>();

        public static DataVessel Load(string name)
        {
            var dv = new DataVessel();
            string table = null;
            using (var reader = new StreamReader(typeof(Tables).Assembly.GetManifestResourceStream(name)))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    if (line.Trim().Length == 0 || line.StartsWith("#")) continue;
                    string[] head = line.Split(new[] { ' ' }, 4);
                    if (head[0] == "var")
                    {
                        dv.VarSetValue(head[1], new XVar(head[2], head.Length > 3 ? head[3] : ""));
                        table = null;
                    }
                    else if (head[0] == "table")
                    {
                        table = head[1];
                        dv.TableAdd(table, head[2]);
                    }
                    else
                    {
                        string[] fields = line.Split('|');
                        if (table == null || fields.Length > dv.TableGetColCount(table))
                            throw new InvalidDataException("Tables/" + name + ": a row with more fields than its table's columns: " + line);
                        int row = dv.TableGetRowCount(table);
                        dv.TableRowInsertEmpty(table, row);
                        for (int c = 0; c < fields.Length; c++)
                        {
                            string v = fields[c].Trim();
                            if (v.StartsWith("file:") && !v.StartsWith("file://")) v = new Uri(Path.Combine(AppContext.BaseDirectory, v.Substring(5))).AbsoluteUri;
                            dv.TableFieldSet(table, row, c, new XVar(dv.TableGetColType(table, c), v));
                        }
                    }
                }
            }
            return dv;
        }

        // The DV blob of a table file, as the messages carry it.
        public static byte[] Bytes(string name)
        {
            byte[] bytes;
            if (!sCache.TryGetValue(name, out bytes))
                sCache[name] = bytes = Load(name).SaveToBinary();
            return bytes;
        }
    }
}
