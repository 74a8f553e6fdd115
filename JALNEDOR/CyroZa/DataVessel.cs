/*
 * Keeps named variables (XVar values keyed by name) and named tables of typed rows. When recording
 * is enabled, it also logs each change as dirty-data records so another instance can replay them.
 * Variable sets and deletes only mark the name in m_VarsDirtyNameSet, while table operations and
 * whole-variable clears append records to m_OrderedDDList, numbered by MakeDDSN. PopDirtyData
 * drains both, turning the marked names into batched records placed ahead of the ordered ones, and
 * LoadDirtyData replays such a list with recording switched off. MakeSnapData expresses the whole
 * current state as records, and CopyFrom chains snapshot, Clear and replay to copy another vessel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using df = IntMath;

namespace CyroZa
{
    public class DataVessel : IDataVessel
    {
        /// <summary>
        /// PopDirtyData packs at most this many deleted names into one DDVarDel record; with 3,
        /// seven deleted names give records holding 3, 3 and 1 names.
        /// </summary>
        private const int DDVarDel_JoinCountMax = 3;
        /// <summary>
        /// Cap on name/value pairs per DDVarSet, used by both PopDirtyData and MakeSnapData; five
        /// set names give one record of 3 and one of 2.
        /// </summary>
        private const int DDVarSet_JoinCountMax = 3;
        /// <summary>
        /// Cap on rows per DDTableRowInsert built by MakeSnapData; a table of 5 rows is sent as
        /// records of 2, 2 and 1 rows.
        /// </summary>
        private const int DDTableRowInsert_JoinCountMax = 2;

        /// <summary>
        /// When false, every mutator changes the data and records nothing; LoadDirtyData forces it
        /// off during replay and restores it afterwards.
        /// </summary>
        private bool m_EnableDirtyData = false;

        /// <summary>
        /// Optional logger used for debug traces and some error messages; other error paths log
        /// through LogHelper.Inst instead and do not depend on it.
        /// </summary>
        private ILogger m_Log = null;
        /// <summary>
        /// Together with a non-null m_Log this turns on the Info traces in PopDirtyData and
        /// MakeSnapData.
        /// </summary>
        private bool m_DebugLog = false;

        /// <summary>
        /// Current variable values; PopDirtyData reads them at pop time rather than at change time.
        /// </summary>
        private VarHash m_Vars = new VarHash();

        /// <summary>
        /// Names of variables set or deleted since the last pop, with an unused value of 0; the map
        /// form collapses repeated changes of one name into a single entry, so only its state at
        /// pop time is sent.
        /// </summary>
        private Dictionary<string, int> m_VarsDirtyNameSet = new Dictionary<string, int>();
        // 在获取dd的时候封装起来返回

        private VarTableHash m_Tables = new VarTableHash();

        /// <summary>
        /// Last handed-out sequence number; it is 0 after construction or a Clear without keep_dd,
        /// so the next MakeDDSN returns 1.
        /// </summary>
        private uint m_LastDDSN = 0;

        /// <summary>
        /// Table operations and whole-variable clears in the order they happened; replay depends on
        /// that order because row positions refer to the table as earlier records left it.
        /// </summary>
        private List<DirtyData> m_OrderedDDList = new List<DirtyData>(0);

        /// <summary>
        /// Recording starts off unless vEnableDirtyData is true; the logger may be null.
        /// </summary>
        public DataVessel(bool vEnableDirtyData = false, ILogger Logger = null, bool DebugLog = false)
        {
            m_EnableDirtyData = vEnableDirtyData;
            m_Log = Logger;
            m_DebugLog = DebugLog;
        }

        /// <summary>
        /// Variables and tables are compared through their own Equals, but pending dirty state only
        /// by the counts of names and ordered records, and the sequence counter is not compared at
        /// all.
        /// </summary>
        public override bool Equals(object obj)
        {
            var tar = obj as DataVessel;
            if (null == tar) return false;
            
            if (m_EnableDirtyData != tar.m_EnableDirtyData
                || !m_Vars.Equals(tar.m_Vars)
                || !m_Tables.Equals(tar.m_Tables)
                || (m_VarsDirtyNameSet.Count != tar.m_VarsDirtyNameSet.Count)
                || (m_OrderedDDList.Count != tar.m_OrderedDDList.Count)
            )
            {
                return false;
            }

            return true;
        }

        public override string ToString()
        {
            return WholeDataToString();
        }

        /// <summary>
        /// Returns the length difference first (5 bytes against 3 gives 2); for equal lengths it
        /// returns -1 at the first differing byte whichever side is larger, and 0 when every byte
        /// matches.
        /// </summary>
        public static int CompareBytes(byte[] a, byte[] b)
        {
            var l = a.Length - b.Length;
            if (l != 0) return l;
            for (int i=0; i<a.Length; ++i)
            {
                if (a[i] != b[i]) return -1;
            }
            return 0;
        }

        /// <summary>
        /// Serialization is handled by DirtyData; print is passed through unchanged.
        /// </summary>
        public byte[] SaveToBinary(bool print = false)
        {
            return DirtyData.SaveDataVesselToBytes(this, print);
        }
        /// <summary>
        /// Returns whatever DirtyData.LoadDataVesselFromBytes returns; clear_pre_load is forwarded
        /// unchanged.
        /// </summary>
        public int LoadFromBinary(byte[] bin, bool clear_pre_load = true)
        {
            return DirtyData.LoadDataVesselFromBytes(bin, this, clear_pre_load);
        }

        /// <summary>
        /// VarDelAll and TableDelAll run first, so with recording on they append DDVarDelAll and
        /// DDTableDelAll records; unless keep_dd is set, those records, all other pending dirty
        /// state and the sequence counter are then wiped.
        /// </summary>
        public void Clear(bool keep_dd = false)
        {
            VarDelAll();
            TableDelAll();
            if (!keep_dd)
            {
                m_LastDDSN = 0;
                m_VarsDirtyNameSet.Clear();
                m_OrderedDDList.Clear();
            }
        }

        /// <summary>
        /// Only affects later mutations; records already pending stay queued.
        /// </summary>
        public void EnableDirtyData(bool v)
        {
            m_EnableDirtyData = v;
        }

        public bool IsDirtyDataEnabled { get { return m_EnableDirtyData; } }

        /// <summary>
        /// Pre-increments, so sequence numbers start at 1 and 0 is left for snapshot records built
        /// by MakeSnapData.
        /// </summary>
        public uint MakeDDSN()
        {
            m_LastDDSN += 1;
            return m_LastDDSN;
        }

        /// <summary>
        /// Counts distinct dirty names plus ordered records, not the records PopDirtyData will
        /// emit: 4 set names and 2 ordered records give 6 here, but a pop yields 2 DDVarSet records
        /// (3 and 1 names) plus the 2, so 4.
        /// </summary>
        public int GetDirtyDataCount()
        {
            return m_VarsDirtyNameSet.Count + m_OrderedDDList.Count;
        }

        /// <summary>
        /// Variables first, then tables, simply concatenated.
        /// </summary>
        public string WholeDataToString()
        {
            string str = m_Vars.ToString();
            str += m_Tables.ToString();
            return str;
        }

        /// <summary>
        /// Returns an empty string when the table does not exist.
        /// </summary>
        public string TableRowToString(string tbl_name, int row)
        {
            VarTable tbl = m_Tables.GetTable(tbl_name);
            if (null == tbl) return "";

            return tbl.RowToString(row);
        }

        public int VarCount() { return m_Vars.Count(); }
        public bool VarFind(string Name)
        {
            return m_Vars.HasVar(Name);
        }
        /// <summary>
        /// VarType.Null means the variable is absent.
        /// </summary>
        public VarType VarGetType(string Name)
        {
            var v = m_Vars.GetVar(Name);
            if (null == v) return VarType.Null;
            return v.Type;
        }

        public bool TableFind(string Name)
        {
            return m_Tables.HasTable(Name);
        }

        /// <summary>
        /// The name is marked even when no such variable existed; at pop time any marked name
        /// missing from m_Vars becomes a deletion.
        /// </summary>
        public void VarDel(string Name)
        {
            m_Vars.DelVar(Name);
            if (m_EnableDirtyData)
            {
                m_VarsDirtyNameSet[Name] = 0;
            }
        }
        /// <summary>
        /// Clears the caller's collection first, unlike TableGetAllNames, which only appends.
        /// </summary>
        public void VarGetAllNames(ICollection<string> list)
        {
            list.Clear();
            m_Vars.GetAllNames(list);
        }
        /// <summary>
        /// Queued as an ordered record, but names already in m_VarsDirtyNameSet stay marked; since
        /// they are now absent they pop as DDVarDel records, which PopDirtyData places ahead of the
        /// ordered list.
        /// </summary>
        public void VarDelAll()
        {
            m_Vars.Clear();
            if (m_EnableDirtyData)
            {
                DDVarDelAll ddvardel = new DDVarDelAll(MakeDDSN(), "");
                m_OrderedDDList.Add(ddvardel);
            }
        }

        /// <summary>
        /// Only the name is marked, not the value, so several sets of one name before a pop send
        /// only the last value.
        /// </summary>
        public void VarSetValue(string Name, XVar value)
        {
            m_Vars.SetVar(Name, value);
            if (m_EnableDirtyData) m_VarsDirtyNameSet[Name] = 0;
        }
        public void VarSetBool(string Name, bool v)
        {
            VarSetValue(Name, new XVar(v));
        }
        public void VarSetInt(string Name, int v)
        {
            VarSetValue(Name, new XVar(v));
        }
        public void VarSetUInt(string Name, uint v)
        {
            VarSetValue(Name, new XVar(v));
        }
        public void VarSetLong(string Name, long v)
        {
            VarSetValue(Name, new XVar(v));
        }
        public void VarSetULong(string Name, UInt64 v)
        {
            VarSetValue(Name, new XVar(v));
        }
        public void VarSetFloat(string Name, df.dfloat v)
        {
            VarSetValue(Name, new XVar(v));
        }
        public void VarSetStr(string Name, string v)
        {
            VarSetValue(Name, new XVar(v));
        }
        /// <summary>
        /// The vector is stored as three separate components.
        /// </summary>
        public void VarSetVector3(string Name, df.DVector3 v)
        {
            VarSetValue(Name, new XVar(v.x, v.y, v.z));
        }

        /// <summary>
        /// Returns null when the variable is absent.
        /// </summary>
        public XVar VarGet(string Name)
        {
            return m_Vars.GetVar(Name);
        }
        /// <summary>
        /// This and the typed getters below return def only when the name is absent; any conversion
        /// of an existing value is left to XVar's getter.
        /// </summary>
        public bool  VarGetBool(string Name, bool def = false)
        {
            XVar v = m_Vars.GetVar(Name);
            if (null == v) return def; 
            return v.GetBool();
        }
        public int   VarGetInt(string Name, int def = 0)
        {
            XVar v = m_Vars.GetVar(Name);
            if (null == v) return def; 
            return v.GetInt();
        }
        public uint  VarGetUInt(string Name, uint def = 0)
        {
            XVar v = m_Vars.GetVar(Name);
            if (null == v) return def; 
            return v.GetUInt();
        }
        public long  VarGetLong(string Name, long def = 0)
        {
            XVar v = m_Vars.GetVar(Name);
            if (null == v) return def; 
            return v.GetLong();
        }
        public ulong VarGetULong(string Name, ulong def = 0)
        {
            XVar v = m_Vars.GetVar(Name);
            if (null == v) return def; 
            return v.GetULong();
        }
        /// <summary>
        /// Unlike the other typed getters, the fallback has no default and must be supplied.
        /// </summary>
        public df.dfloat VarGetFloat(string Name, df.dfloat def)
        {
            XVar v = m_Vars.GetVar(Name);
            if (null == v) return def; 
            return v.GetFloat();
        }
		public double VarGetDouble(string Name, double def)
		{
			XVar v = m_Vars.GetVar(Name);
			if (null == v) return def;
			return v.GetDouble();
		}

		public string  VarGetStr(string Name, string def = "")
        {
            XVar v = m_Vars.GetVar(Name);
            if (null == v) return def; 
            return v.GetStr();
        }
        /// <summary>
        /// A missing name is logged and read as the zero vector.
        /// </summary>
        public df.DVector3 VarGetVector3(string Name)
        {
            XVar v = m_Vars.GetVar(Name);
            if (null == v)
            {
                LogHelper.Inst.Log.ErrorFormat($"Exp39387 Can't find value {Name}.");
                return df.DVector3.zero;
            }
            return v.GetVector3();
        }

        /// <summary>
        /// A missing table is logged and reads as 0 rows.
        /// </summary>
        public int TableGetRowCount(string Name)
        {
            VarTable t = m_Tables.GetTable(Name);
            if (null == t) { LogHelper.Inst.Log.ErrorFormat($"Exp303980 Can't find table {Name}."); return 0; }
            return t.GetRowCount();
        }
        public int TableGetColCount(string Name)
        {
            VarTable t = m_Tables.GetTable(Name);
            if (null == t) { LogHelper.Inst.Log.ErrorFormat($"Exp303981 Can't find table {Name}."); return 0; }
            return t.GetColCount();
        }
        /// <summary>
        /// Returns -1 for a missing table; every name-based setter and getter below passes this
        /// index on unchanged.
        /// </summary>
        public int TableGetColIndex(string Name, string ColName)
        {
            VarTable t = m_Tables.GetTable(Name);
            if (null == t) { LogHelper.Inst.Log.ErrorFormat($"Exp303982 Can't find table {Name}."); return -1; }
            return t.GetColIndex(ColName);
        }
        /// <summary>
        /// Column info is looked up by index within the table's definition.
        /// </summary>
        public string TableGetColName(string Name, int Col)
        {
            VarTable t = m_Tables.GetTable(Name);
            if (null == t) { LogHelper.Inst.Log.ErrorFormat($"Exp303983 Can't find table {Name}."); return ""; }
            ColTypeInfo colinfo = t.GetColTypeInfo(Col);
            if (null == colinfo) LogHelper.Inst.Log.ErrorFormat($"Exp303984 col {Col}, table {Name}.");
            return colinfo.colName;
        }
        public VarType TableGetColType(string Name, int Col)
        {
            VarTable t = m_Tables.GetTable(Name);
            if (null == t) { LogHelper.Inst.Log.ErrorFormat($"Exp303986 Can't find table {Name}."); return VarType.Null; }
            ColTypeInfo colinfo = t.GetColTypeInfo(Col);
            if (null == colinfo) LogHelper.Inst.Log.ErrorFormat($"Exp303988 col {Col}, table {Name}.");
            return colinfo.colType;
        }
        /// <summary>
        /// Appends to list_type without clearing it; returns -1 for a missing table and 0
        /// otherwise.
        /// </summary>
        public int TableGetAllColType(string Name, List<VarType> list_type)
        {
            VarTable t = m_Tables.GetTable(Name);
            if (null == t) { LogHelper.Inst.Log.ErrorFormat($"Exp303256 Can't find table {Name}."); return -1; }
            for (int i=0; i<t.GetColCount(); ++i)
            {
                list_type.Add(t.GetColTypeInfo(i).colType);
            }
            return 0;
        }
        /// <summary>
        /// Appends the table's column infos to res_list; returns -1 for a missing table and 0
        /// otherwise.
        /// </summary>
        public int TableGetColTypeInfoList(string Name, List<ColTypeInfo> res_list)
        {
            VarTable t = m_Tables.GetTable(Name);
            if (null == t) { LogHelper.Inst.Log.ErrorFormat($"Exp303258 Can't find table {Name}."); return -1; }
            List<ColTypeInfo> inner_list = t.GetColTypeInfoList();
            res_list.AddRange(inner_list);
            return 0;
        }
        /// <summary>
        /// Returns the same definition-string form that TableAdd accepts and that DDTableAdd
        /// records carry.
        /// </summary>
        public string TableGetDefineStr(string Name)
        {
            VarTable t = m_Tables.GetTable(Name);
            if (null == t) { LogHelper.Inst.Log.ErrorFormat($"Exp303258 Can't find table {Name}."); return ""; }
            return t.GetColTypeInfoStr();
        }

        public void TableGetAllNames(ICollection<string> name_list)
        {
            m_Tables.GetAllNames(name_list);
        }
        public int TableCount()
        {
            return m_Tables.Count();
        }
        /// <summary>
        /// Writes each column as name, colon, VarDefine's text for its type, with entries joined by
        /// commas and none trailing; an empty list gives an empty string.
        /// </summary>
        public static string ColTypeInfoListToString(List<ColTypeInfo> ColTypeInfoList)
        {
            String ColTypeInfoStr = "";
            for (int i = 0; i < ColTypeInfoList.Count; i++)
            {
                if (i > 0) ColTypeInfoStr += ",";
                ColTypeInfo item = ColTypeInfoList[i];
                ColTypeInfoStr += item.colName + ":" + VarDefine.Inst().VarTypeToString(item.colType);
            }
            return ColTypeInfoStr;
        }

        /// <summary>
        /// Converts to the string form so that both overloads build and record the table the same
        /// way.
        /// </summary>
        public int TableAdd(string Name, List<ColTypeInfo> ColTypeInfoList)
        {
            string ColTypeInfoStr = ColTypeInfoListToString(ColTypeInfoList);
            return TableAdd(Name, ColTypeInfoStr);
        }
        /// <summary>
        /// An existing name returns -1 with no change and no record; otherwise the table is built
        /// from the definition string, the string is recorded in DDTableAdd, and 0 is returned.
        /// </summary>
        public int TableAdd(string Name, string ColTypeInfo)
        {
            if (m_Tables.HasTable(Name)) return -1;
            VarTable t = new VarTable(ColTypeInfo);
            m_Tables.AddTable(Name, t);

            if (m_EnableDirtyData)
            {
                DDTableAdd add = new DDTableAdd(MakeDDSN(), Name);
                add.m_ColTypeInfo = ColTypeInfo;
                m_OrderedDDList.Add(add);
            }
            return 0;
        }
        /// <summary>
        /// The record is queued even when no such table existed.
        /// </summary>
        public void TableDel(string Name)
        {
            m_Tables.DelTable(Name);
            if (m_EnableDirtyData)
            {
                DDTableDel del = new DDTableDel(MakeDDSN(), Name);
                m_OrderedDDList.Add(del);
            }
        }
        /// <summary>
        /// Names are copied first so m_Tables is not enumerated while tables are touched; each
        /// table is cleared but stays registered under its name, and one DDTableDelAll record is
        /// queued for the whole step.
        /// </summary>
        public void TableDelAll()
        {
            List<string> name_list = new List<string>();
            m_Tables.GetAllNames(name_list);
            foreach (var name in name_list)
            {
                VarTable t = m_Tables.GetTable(name);
                if (null != t)
                {
                    t.Clear();
                }
            }
            if (m_EnableDirtyData)
            {
                DDTableDelAll del = new DDTableDelAll(MakeDDSN());
                m_OrderedDDList.Add(del);
            }
        }
        /// <summary>
        /// Queues DDTableClearRows after clearing the table's contents.
        /// </summary>
        public void TableClear(string Name)
        {
            VarTable t = m_Tables.GetTable(Name);
            if (null == t) LogHelper.Inst.Log.ErrorFormat($"Exp303989 Can't find table {Name}.");
            t.Clear();
            if (m_EnableDirtyData)
            {
                DDTableClearRows del = new DDTableClearRows(MakeDDSN(), Name);
                m_OrderedDDList.Add(del);
            }
        }

        /// <summary>
        /// Unlike the other table accessors this throws for a missing table; output is cleared and
        /// filled with clones, so editing the results leaves the table unchanged.
        /// </summary>
        public void TableRowGet(string Name, int RowIndex, List<XVar> output)
        {
            VarTable t = m_Tables.GetTable(Name);
            if (null == t) throw new Exception($"Exp3039870 Can't find table {Name}.");
            output.Clear();
            VarTableRow row = t.GetRow(RowIndex);
            for (int i=0; i<row.m_RowData.Count; ++i)
            {
                output.Add(row.m_RowData[i].Clone());
            }
        }

        /// <summary>
        /// The position is recorded as given and the data list is wrapped in a single
        /// RowDataToInsert, so replay inserts one row at that position.
        /// </summary>
        public void TableRowInsert(string Name, int InsertPos, List<XVar> Data)
        {
            VarTable t = m_Tables.GetTable(Name);
            if (null == t) LogHelper.Inst.Log.ErrorFormat($"Exp3039871 Can't find table {Name}.");

            t.InsertRow(InsertPos, Data);

            if (m_EnableDirtyData)
            {
                DDTableRowInsert op = new DDTableRowInsert(MakeDDSN(), Name);
                op.m_Pos = InsertPos;
                op.m_ListRowData.Add(new RowDataToInsert(Data));
                m_OrderedDDList.Add(op);
            }
        }
        /// <summary>
        /// Builds one zero or empty value per column type, e.g. columns Int, Str give [0, ""]; an
        /// unknown type is logged and skipped, so the row then has fewer values than columns.
        /// </summary>
        public void TableRowInsertEmpty(String Name, int InsertPos)
        {
            VarTable t = m_Tables.GetTable(Name);
            if (null == t) LogHelper.Inst.Log.ErrorFormat($"Exp303353 Can't find table {Name}.");
            List<XVar> Data = new List<XVar>(8);
            for (int i = 0; i < t.GetColCount(); ++i)
            {
                XVar d = null;
                ColTypeInfo ci = t.GetColTypeInfo(i);
                switch (ci.colType)
                {
                    case VarType.Bool:
                        d = new XVar(false);
                        break;
                    case VarType.Int:
                        d = new XVar(0);
                        break;
                    case VarType.UInt:
                        d = new XVar((uint)0);
                        break;
                    case VarType.Long:
                        d = new XVar((Int64)0);
                        break;
                    case VarType.ULong:
                        d = new XVar((UInt64)0);
                        break;
                    case VarType.Float:
                        d = new XVar((df.dfloat)0);
                        break;
                    case VarType.Double:
                        d = new XVar((double)0);
                        break;
                    case VarType.Str:
                        d = new XVar((String)"");
                        break;
                    case VarType.DVector3:
                        d = new XVar((df.dfloat)0, (df.dfloat)0, (df.dfloat)0);
                        break;
                    default:
                        LogHelper.Inst.Log.ErrorFormat($"Exp3890368 Invalid col type {ci.colType}, table {Name}, col {i}");
                        break;
                }
                if (null != d)
                {
                    Data.Add(d);
                }
            }

            // Goes through the list overload so the defaults are inserted and recorded like any
            // other row.
            TableRowInsert(Name, InsertPos, Data);
        }

        /// <summary>
        /// Each argument's runtime type must match its column type exactly; an int passed for a
        /// Long column leaves v null, is logged and is dropped, so later values shift one column
        /// left.
        /// </summary>
        public void TableRowInsert(string Name, int InsertPos, params object[] list)
        {
            VarTable t = m_Tables.GetTable(Name);
            if (null == t)
            {
                LogHelper.Inst.Log.ErrorFormat("Exp2187348 Table not found! Name:" + Name);
            }
            List<XVar> Data = new List<XVar>(0);
            for (int i = 0; i < list.Length; ++i)
            {
                XVar v = null;
                ColTypeInfo ci = t.GetColTypeInfo(i);
                if (null == ci) LogHelper.Inst.Log.ErrorFormat($"Exp4403872 Col type not found! Tbl '{Name}', Col {i}");
                object o = list[i];
                Type ot = o.GetType();
                switch (ci.colType)
                {
                    case VarType.Bool:
                        if (ot == typeof(bool)) v = new XVar((bool)o);
                        break;
                    case VarType.Int:
                        if (ot == typeof(int)) v = new XVar((int)o);
                        break;
                    case VarType.UInt:
                        if (ot == typeof(uint)) v = new XVar((uint)o);
                        break;
                    case VarType.Long:
                        if (ot == typeof(long)) v = new XVar((long)o);
                        break;
                    case VarType.ULong:
                        if (ot == typeof(ulong)) v = new XVar((ulong)o);
                        break;
                    case VarType.Float:
                        if (ot == typeof(float)) v = new XVar((df.dfloat)o);
                        break;
                    case VarType.Double:
                        if (ot == typeof(double)) v = new XVar((double)o);
                        break;
                    case VarType.Str:
                        if (ot == typeof(String)) v = new XVar((String)o);
                        break;
                    case VarType.DVector3:
                        // A vector column takes a string of the form x,y,z; anything that does not
                        // split into exactly three parts is logged and dropped.
                        if (ot == typeof(String)) 
                        {
                            String vStr = (String)o;
                            String[] parts = vStr.Split(',');
                            if (parts.Length != 3)
                            {
                                if (m_Log != null) m_Log.ErrorFormat("Exp3904922 Invalid param for vector3:'{0}'", vStr);
                                break;
                            }
                            v = new XVar(df.dfloat.Parse(parts[0]), df.dfloat.Parse(parts[1]), df.dfloat.Parse(parts[2]));
                        }
                        break;
                    default:
                        if (m_Log != null) m_Log.ErrorFormat("Exp4092761 Invalid col type :" + ci.colType);
                        break;
                }
                if (null != v)
                {
                    Data.Add(v);
                }
                else
                {
                    LogHelper.Inst.Log.ErrorFormat($"Exp4987094 Invalid param type for insert. Tbl '{Name}', col {i}, param type {ot.ToString()}");
                }
            }

            // Recording happens in the list overload, so only the converted values are queued.
            TableRowInsert(Name, InsertPos, Data);
        }
        /// <summary>
        /// Returns -1 for a missing table; otherwise the search result comes from VarTable.FindRow.
        /// </summary>
        public int TableRowFind(string Name, string field_name, XVar field_value)
        {
            VarTable t = m_Tables.GetTable(Name);
            if (null == t) { LogHelper.Inst.Log.ErrorFormat($"Exp303986 Can't find table {Name}."); return -1; }
            return t.FindRow(field_name, field_value);
        }

        /// <summary>
        /// Queues the deleted index; replaying it after the same earlier records removes the same
        /// row.
        /// </summary>
        public void TableRowDel(string Name, int Row)
        {
            VarTable t = m_Tables.GetTable(Name);
            if (null == t) LogHelper.Inst.Log.ErrorFormat($"Exp3039872 Can't find table {Name}.");
            t.DelRow(Row);

            if (m_EnableDirtyData)
            {
                DDTableRowDel op = new DDTableRowDel(MakeDDSN(), Name);
                op.m_Pos = Row;
                m_OrderedDDList.Add(op);
            }
        }
        /// <summary>
        /// Both indices are recorded so replay swaps the same pair.
        /// </summary>
        public void TableRowSwap(string Name, int RowA, int RowB)
        {
            VarTable t = m_Tables.GetTable(Name);
            if (null == t) LogHelper.Inst.Log.ErrorFormat($"Exp3039873 Can't find table {Name}.");
            t.SwapRow(RowA, RowB);
            if (m_EnableDirtyData)
            {
                DDTableRowSwap op = new DDTableRowSwap(MakeDDSN(), Name);
                op.m_RowA = RowA;
                op.m_RowB = RowB;
                m_OrderedDDList.Add(op);
            }
        }

        /// <summary>
        /// Shared by the field setters so that each change queues exactly one DDTableFieldSet
        /// holding row, column and the value object as passed.
        /// </summary>
        private void MakeDDTableFieldSetWhenNeed(string Name, int Row, int Col, XVar value)
        {
            if (m_EnableDirtyData)
            {
                DDTableFieldSet op = new DDTableFieldSet(MakeDDSN(), Name);
                op.m_Row = Row;
                op.m_Col = Col;
                op.m_Value = value;
                m_OrderedDDList.Add(op);
            }
        }
        /// <summary>
        /// The table is changed first, then the record is queued.
        /// </summary>
        public void TableFieldSet(string Name, int Row, int Col, XVar value)
        {
            VarTable t = m_Tables.GetTable(Name);
            if (null == t) LogHelper.Inst.Log.ErrorFormat($"Exp3039874 Can't find table {Name}.");
            t.SetField(Row, Col, value);
            MakeDDTableFieldSetWhenNeed(Name, Row, Col, value);
        }
        /// <summary>
        /// A missing column name gives index -1 from TableGetColIndex, which is passed through
        /// unchanged.
        /// </summary>
        public void TableFieldSet(String Name, int Row, String ColName, XVar value)
        {
            int Col = TableGetColIndex(Name, ColName);
            TableFieldSet(Name, Row, Col, value);
        }

        /// <summary>
        /// Each typed setter only wraps the value and goes through TableFieldSet, so recording
        /// happens in one place.
        /// </summary>
        public void TableFieldSetBool(string Name, int Row, int Col, bool v)
        {
            TableFieldSet(Name, Row, Col, new XVar(v));
        }
        public void TableFieldSetInt(string Name, int Row, int Col, int v)
        {
            TableFieldSet(Name, Row, Col, new XVar(v));
        }
        public void TableFieldSetUInt(string Name, int Row, int Col, uint v)
        {
            TableFieldSet(Name, Row, Col, new XVar(v));
        }
        public void TableFieldSetLong(string Name, int Row, int Col, long v)
        {
            TableFieldSet(Name, Row, Col, new XVar(v));
        }
        public void TableFieldSetULong(string Name, int Row, int Col, UInt64 v)
        {
            TableFieldSet(Name, Row, Col, new XVar(v));
        }
        public void TableFieldSetFloat(string Name, int Row, int Col, df.dfloat v)
        {
            TableFieldSet(Name, Row, Col, new XVar(v));
        }
        public void TableFieldSetDouble(string Name, int Row, int Col, double v)
        {
            TableFieldSet(Name, Row, Col, new XVar(v));
        }
        public void TableFieldSetStr(string Name, int Row, int Col, string v)
        {
            TableFieldSet(Name, Row, Col, new XVar(v));
        }

        /// <summary>
        /// The name-based setters resolve the index once and delegate to the index-based ones.
        /// </summary>
        public void TableFieldSetBool(string Name, int Row, string ColName, bool v)
        {
            int Col = TableGetColIndex(Name, ColName);
            TableFieldSetBool(Name, Row, Col, v);
        }
        public void TableFieldSetFloat(string Name, int Row, string ColName, df.dfloat v)
        {
            int Col = TableGetColIndex(Name, ColName);
            TableFieldSetFloat(Name, Row, Col, v);
        }
        public void TableFieldSetDouble(string Name, int Row, string ColName, double v)
        {
            int Col = TableGetColIndex(Name, ColName);
            TableFieldSetDouble(Name, Row, Col, v);
        }
        public void TableFieldSetInt(string Name, int Row, string ColName, int v)
        {
            int Col = TableGetColIndex(Name, ColName);
            TableFieldSetInt(Name, Row, Col, v);
        }
        public void TableFieldSetLong(string Name, int Row, string ColName, long v)
        {
            int Col = TableGetColIndex(Name, ColName);
            TableFieldSetLong(Name, Row, Col, v);
        }
        public void TableFieldSetStr(string Name, int Row, string ColName, string v)
        {
            int Col = TableGetColIndex(Name, ColName);
            TableFieldSetStr(Name, Row, Col, v);
        }
        public void TableFieldSetUInt(string Name, int Row, string ColName, uint v)
        {
            int Col = TableGetColIndex(Name, ColName);
            TableFieldSetUInt(Name, Row, Col, v);
        }
        public void TableFieldSetULong(string Name, int Row, string ColName, UInt64 v)
        {
            int Col = TableGetColIndex(Name, ColName);
            TableFieldSetULong(Name, Row, Col, v);
        }


        /// <summary>
        /// Returns null after logging when the table is missing.
        /// </summary>
        public XVar TableFieldGet(string Name, int Row, int Col)
        {
            VarTable t = m_Tables.GetTable(Name);
            if (null == t) { LogHelper.Inst.Log.ErrorFormat($"Exp3039850 Can't find table {Name}."); return null; }
            return t.GetField(Row, Col);
        }
        
        public XVar TableFieldGet(string Name, int Row, String ColName)
        {
            int Col = TableGetColIndex(Name, ColName);
            return TableFieldGet(Name, Row, Col);
        }

        /// <summary>
        /// The typed getters log a missing table and return a zero or false value; otherwise the
        /// conversion is done by XVar.
        /// </summary>
        public bool TableFieldGetBool(string Name, int Row, int Col)
        {
            VarTable t = m_Tables.GetTable(Name);
            if (null == t) { LogHelper.Inst.Log.ErrorFormat($"Exp3039851 Can't find table {Name}."); return false; }
            XVar v = t.GetField(Row, Col);
            if (null == v) LogHelper.Inst.Log.ErrorFormat($"Exp3039852 Can't find row {Row}, col {Col} of table {Name}.");
            return v.GetBool();
        }
        public int TableFieldGetInt(string Name, int Row, int Col)
        {
            VarTable t = m_Tables.GetTable(Name);
            if (null == t) { LogHelper.Inst.Log.ErrorFormat($"Exp3039853 Can't find table {Name}."); return 0; }
            XVar v = t.GetField(Row, Col);
            if (null == v) LogHelper.Inst.Log.ErrorFormat($"Exp3039854 Can't find row {Row}, col {Col} of table {Name}.");
            return v.GetInt();
        }
        public uint TableFieldGetUInt(string Name, int Row, int Col)
        {
            VarTable t = m_Tables.GetTable(Name);
            if (null == t) { LogHelper.Inst.Log.ErrorFormat($"Exp303955 Can't find table {Name}."); return 0; }
            XVar v = t.GetField(Row, Col);
            if (null == v) LogHelper.Inst.Log.ErrorFormat($"Exp303956 Can't find row {Row}, col {Col} of table {Name}.");
            return v.GetUInt();
        }
        public long TableFieldGetLong(string Name, int Row, int Col)
        {
            VarTable t = m_Tables.GetTable(Name);
            if (null == t) { LogHelper.Inst.Log.ErrorFormat($"Exp3039857 Can't find table {Name}."); return 0; }
            XVar v = t.GetField(Row, Col);
            if (null == v) LogHelper.Inst.Log.ErrorFormat($"Exp303958 Can't find row {Row}, col {Col} of table {Name}.");
            return v.GetLong();
        }
        public ulong TableFieldGetULong(string Name, int Row, int Col)
        {
            VarTable t = m_Tables.GetTable(Name);
            if (null == t) { LogHelper.Inst.Log.ErrorFormat($"Exp303959 Can't find table {Name}."); return 0; }
            XVar v = t.GetField(Row, Col);
            if (null == v) LogHelper.Inst.Log.ErrorFormat($"Exp303960 Can't find row {Row}, col {Col} of table {Name}.");
            return v.GetULong();
        }
        public df.dfloat TableFieldGetFloat(string Name, int Row, int Col)
        {
            VarTable t = m_Tables.GetTable(Name);
            if (null == t) { LogHelper.Inst.Log.ErrorFormat($"Exp3039861 Can't find table {Name}."); return df.dfloat.zero; }
            XVar v = t.GetField(Row, Col);
            if (null == v) LogHelper.Inst.Log.ErrorFormat($"Exp3039862 Can't find row {Row}, col {Col} of table {Name}.");
            return v.GetFloat();
        }
        public double TableFieldGetDouble(string Name, int Row, int Col)
        {
            VarTable t = m_Tables.GetTable(Name);
            if (null == t) { LogHelper.Inst.Log.ErrorFormat($"Exp3039864 Can't find table {Name}."); return 0; }
            XVar v = t.GetField(Row, Col);
            if (null == v) LogHelper.Inst.Log.ErrorFormat($"Exp3039865 Can't find row {Row}, col {Col} of table {Name}.");
            return v.GetDouble();
        }
        /// <summary>
        /// Any exception raised in the lookup or the conversion is logged with its stack trace, and
        /// an empty string is returned.
        /// </summary>
        public string TableFieldGetStr(string Name, int Row, int Col)
        {
            try
            {
                VarTable t = m_Tables.GetTable(Name);
                if (null == t) LogHelper.Inst.Log.ErrorFormat($"Exp3039866 Can't find table {Name}.");
                XVar v = t.GetField(Row, Col);
                if (null == v) LogHelper.Inst.Log.ErrorFormat($"Exp3039867 Can't find row {Row}, col {Col} of table {Name}.");
                return v.GetStr();
            }
            catch (Exception e)
            {
                LogHelper.Error("Exp39290132 exp " + e.ToString());
                LogHelper.Error(e.StackTrace);
            }
            return "";
        }

        public bool TableFieldGetBool(string Name, int Row, String ColName)
        {
            int Col = TableGetColIndex(Name, ColName);
            return TableFieldGetBool(Name, Row, Col);
        }
        public df.dfloat TableFieldGetFloat(string Name, int Row, String ColName)
        {
            int Col = TableGetColIndex(Name, ColName);
            return TableFieldGetFloat(Name, Row, Col);
        }
        public double TableFieldGetDouble(string Name, int Row, String ColName)
        {
            int Col = TableGetColIndex(Name, ColName);
            return TableFieldGetDouble(Name, Row, Col);
        }
        public int TableFieldGetInt(string Name, int Row, String ColName)
        {
            int Col = TableGetColIndex(Name, ColName);
            return TableFieldGetInt(Name, Row, Col);
        }
        public long TableFieldGetLong(string Name, int Row, String ColName)
        {
            int Col = TableGetColIndex(Name, ColName);
            return TableFieldGetLong(Name, Row, Col);
        }
        /// <summary>
        /// Same catch-all as the index overload, which also covers the column-name lookup.
        /// </summary>
        public string TableFieldGetStr(string Name, int Row, String ColName)
        {
            try
            {
                int Col = TableGetColIndex(Name, ColName);
                return TableFieldGetStr(Name, Row, Col);
            }
            catch (Exception e)
            {
                LogHelper.Error("Exp39290134 exp " + e.ToString());
                LogHelper.Error(e.StackTrace);
            }
            return "";
        }
        public uint TableFieldGetUInt(string Name, int Row, String ColName)
        {
            int Col = TableGetColIndex(Name, ColName);
            return TableFieldGetUInt(Name, Row, Col);
        }
        public ulong TableFieldGetULong(string Name, int Row, String ColName)
        {
            int Col = TableGetColIndex(Name, ColName);
            return TableFieldGetULong(Name, Row, Col);
        }

        /// <summary>
        /// Each dirty name is sorted by whether it still exists: absent names fill DDVarDel batches
        /// and present ones fill DDVarSet batches, each batch taking a new sequence number when
        /// created. E.g. a and c set, b deleted gives DDVarSet[a,c] and DDVarDel[b], flushed after
        /// the loop with the deletions first. The ordered list follows, and both stores are
        /// emptied; ddList is appended to, not cleared.
        /// </summary>
        public void PopDirtyData(List<DirtyData> ddList)
        {
            DDVarDel ddvardel = null;
            DDVarSet ddvarset = null;

            foreach (var item in m_VarsDirtyNameSet)
            {
                string name = item.Key;
                var value = m_Vars.GetVar(name);
                if (null == value)
                {
                    if (ddvardel == null)
                    {
                        ddvardel = new DDVarDel(MakeDDSN(), "");
                        if (m_Log != null && m_DebugLog) m_Log.InfoFormat("Create DD-VarDel. ddsn {0}", ddvardel.GetDDSN());
                    }
                    ddvardel.m_DelNameList.Add(name);
                    if (m_Log != null && m_DebugLog) m_Log.InfoFormat("DD-VarDel, Join name \'{0}\'.", name);

                    // A full batch is emitted at once and a fresh one is started for the next
                    // deleted name.
                    if (ddvardel.m_DelNameList.Count >= DDVarDel_JoinCountMax)
                    {
                        ddList.Add(ddvardel);
                        if (m_Log != null && m_DebugLog) m_Log.InfoFormat("Finish DD-VarDel to list. Join count {0}.", ddvardel.m_DelNameList.Count);

                        ddvardel = null;
                    }
                }
                else
                {
                    if (ddvarset == null)
                    {
                        ddvarset = new DDVarSet(MakeDDSN(), "");
                        if (m_Log != null && m_DebugLog) m_Log.InfoFormat("Create DD-VarSet. ddsn {0}", ddvarset.GetDDSN());
                    }
                    ddvarset.m_ListData.Add(new NameVarTeam(name, value));
                    if (m_Log != null && m_DebugLog) m_Log.InfoFormat("DD-VarSet Join name {0} and value {1}.", name, value.ToString());

                    // A full set batch is emitted at once; for instance the third of five set
                    // names closes a batch and the remaining two go into a second one.
                    if (ddvarset.m_ListData.Count >= DDVarSet_JoinCountMax)
                    {
                        ddList.Add(ddvarset);
                        if (m_Log != null && m_DebugLog) m_Log.InfoFormat("Finish DD-VarSet to list. Join count {0}.", ddvarset.m_ListData.Count);

                        ddvarset = null;
                    }
                }
            }

            // Partial batches are flushed here, deletions before sets, and both come ahead of the
            // ordered records.
            if (ddvardel != null)
            {
                ddList.Add(ddvardel);
                if (m_Log != null && m_DebugLog) m_Log.InfoFormat("Finish DD-VarDel to list. Join count {0}.", ddvardel.m_DelNameList.Count);

                ddvardel = null;
            }

            if (ddvarset != null)
            {
                ddList.Add(ddvarset);
                if (m_Log != null && m_DebugLog) m_Log.InfoFormat("Finish DD-VarSet to list. Join count {0}.", ddvarset.m_ListData.Count);

                ddvarset = null;
            }
            m_VarsDirtyNameSet.Clear();

            // The ordered records keep their sequence numbers and order; the batches above were
            // numbered later even though they are placed first.
            ddList.AddRange(m_OrderedDDList);
            m_OrderedDDList.Clear();
        }

        /// <summary>
        /// Replays records in list order, ignoring their sequence numbers. Variable records write
        /// m_Vars directly, while table records reuse the public table methods, so switching
        /// recording off stops replay from queuing the same changes again.
        /// </summary>
        public void LoadDirtyData(List<DirtyData> ddList)
        {
            bool old_state = m_EnableDirtyData;

            m_EnableDirtyData = false;
            // load 的时候不需要记录dd值(将var*系接口收到的参数重新写到data里，也会产生dd值。需要关掉这一环节)

            foreach (DirtyData dd in ddList)
            {
                switch(dd.GetDDType())
                {
                    case DirtyDataType.VarSet:
                        {
                            DDVarSet op = (DDVarSet)dd;
                            foreach (var item in op.m_ListData)
                            {
                                m_Vars.SetVar(item.Name, item.Value);
                            }
                        }
                        break;
                    case DirtyDataType.VarDel:
                        {
                            DDVarDel op = (DDVarDel)dd;
                            foreach (var item in op.m_DelNameList)
                                m_Vars.DelVar(item);
                        }
                        break;
                    case DirtyDataType.VarDelAll:
                        {
                            m_Vars.Clear();
                        }
                        break;

                    case DirtyDataType.TableAdd:
                        {
                            DDTableAdd op = (DDTableAdd)dd;
                            // A table name that already exists is left unchanged, because TableAdd
                            // returns -1 without altering it.
                            TableAdd(op.GetName(), op.m_ColTypeInfo);
                        }
                        break;
                    case DirtyDataType.TableDelAll:
                        {
                            TableDelAll();
                        }
                        break;
                    case DirtyDataType.TableDel:
                        {
                            DDTableDel op = (DDTableDel)dd;
                            TableDel(op.GetName());
                        }
                        break;
                    case DirtyDataType.TableClearRows:
                        {
                            DDTableClearRows op = (DDTableClearRows)dd;
                            TableClear(op.GetName());
                        }
                        break;
                    case DirtyDataType.TableRowInsert:
                        {
                            DDTableRowInsert op = (DDTableRowInsert)dd;
                            // Every row of one record is inserted at the same m_Pos in list order;
                            // how a negative position such as the -1 from MakeSnapData is handled
                            // is up to VarTable.InsertRow.
                            foreach (RowDataToInsert rd in op.m_ListRowData)
                            {
                                TableRowInsert(op.GetName(), op.m_Pos, rd.m_FieldValues);
                            }
                        }
                        break;
                    case DirtyDataType.TableRowDel:
                        {
                            DDTableRowDel op = (DDTableRowDel)dd;
                            TableRowDel(op.GetName(), op.m_Pos);
                        }
                        break;
                    case DirtyDataType.TableRowSwap:
                        {
                            DDTableRowSwap op = (DDTableRowSwap)dd;
                            TableRowSwap(op.GetName(), op.m_RowA, op.m_RowB);
                        }
                        break;
                    case DirtyDataType.TableFieldSet:
                        {
                            DDTableFieldSet op = (DDTableFieldSet)dd;
                            TableFieldSet(op.GetName(), op.m_Row, op.m_Col, op.m_Value);
                        }
                        break;
                    default:
                        {
                            // Unknown record types are logged and skipped; replay continues with
                            // the next record.
                            LogHelper.Inst.Log.ErrorFormat($"Exp392778 Invalid dd type {dd.GetDDType()}.");
                        }
                        break;
                }
            }

            // Restores the caller's recording setting, whether it was on or off.
            m_EnableDirtyData = old_state;

            return;
        }

        /// <summary>
        /// 获取一个影子快照，用于同步给其他玩家
        /// 包含了相当于本次之前全部dirty数据
        /// </summary>
        /// <param name="ddList"></param>
        public void MakeSnapData(List<DirtyData> ddList, DataFlagMgr data_flag_mgr = null, byte SpreadFlag = 0, bool print = false)
        {


            // Emits variables as DDVarSet batches of up to three, then for each table a DDTableAdd
            // with its definition followed by DDTableRowInsert batches of up to two rows at
            // position -1. Every record has sequence number 0, and pending dirty state is
            // untouched. With data_flag_mgr set, a name is kept only if its spread flag shares a
            // bit with SpreadFlag: flag 0b0101 and SpreadFlag 0b0100 pass, and SpreadFlag 0 keeps
            // nothing.
            List<String> name_list = new List<string>();
            m_Vars.GetAllNames(name_list);
            if (name_list.Count > 0)
            {
                DDVarSet ddvarset = null;
                int JoinCount = 0;
                foreach (var name in name_list)
                {
                    bool isInSpreadRange = true;
                    if (data_flag_mgr != null)
                    {
                        var flag = data_flag_mgr.GetSpreadFlag(name);
                        isInSpreadRange = (flag & SpreadFlag) != 0;
                    }
                    if (isInSpreadRange)
                    {
                        var value = m_Vars.GetVar(name);

                        if (ddvarset == null)
                        {
                            ddvarset = new DDVarSet(0, "");
                            if (m_Log != null && m_DebugLog) m_Log.InfoFormat("Create DDVarSet. ddsn {0}", ddvarset.GetDDSN());
                        }
                        ddvarset.m_ListData.Add(new NameVarTeam(name, value));
                        JoinCount += 1;
                        if (m_Log != null && m_DebugLog) m_Log.InfoFormat("Join name {0} and value {1}.", name, value.ToString());

                        // Batches of three as in PopDirtyData, so a replaying vessel sees the same
                        // record shapes.
                        if (ddvarset.m_ListData.Count >= DDVarSet_JoinCountMax)
                        {
                            ddList.Add(ddvarset);

                            ddvarset = null;
                            JoinCount = 0;
                        }
                    }
                }

                if (ddvarset != null)
                {
                    ddList.Add(ddvarset);
                }
            }

            List<String> tblname_list = new List<String>();
            m_Tables.GetAllNames(tblname_list);
            foreach (var name in tblname_list)
            {
                bool isInSpreadRange = true;
                if (data_flag_mgr != null)
                {
                    var flag = data_flag_mgr.GetSpreadFlag(name);
                    isInSpreadRange = (flag & SpreadFlag) != 0;
                }
                if (isInSpreadRange)
                {
                    VarTable tbl = m_Tables.GetTable(name);

                    // The table record comes before its rows so that replay creates the table
                    // before inserting into it.
                    DDTableAdd dda = new DDTableAdd(0, name);
                    dda.m_ColTypeInfo = tbl.GetColTypeInfoStr();
                    ddList.Add(dda);
                    if (m_Log != null && (m_DebugLog || print)) m_Log.InfoFormat("Add to dd list : {0}.", dda.ToString());


                    // insert rows
                    DDTableRowInsert ddr = null;
                    for (int i = 0; i < tbl.GetRowCount(); ++i)
                    {
                        var row = tbl.GetRow(i);
                        if (ddr == null)
                        {
                            ddr = new DDTableRowInsert(0, name);
                            ddr.m_Pos = -1;
                            if (m_Log != null && m_DebugLog) m_Log.InfoFormat("Create DDTableRowInsert. ddsn {0}", ddr.GetDDSN());
                        }
                        ddr.m_ListRowData.Add(new RowDataToInsert(row.m_RowData));
                        if (m_Log != null && m_DebugLog) m_Log.InfoFormat("Join row {0}.", i);

                        if (ddr.m_ListRowData.Count >= DDTableRowInsert_JoinCountMax)
                        {
                            ddList.Add(ddr);
                            if (m_Log != null && (m_DebugLog || print)) m_Log.InfoFormat("Add DDTableRowInsert to list. Join count {0}.", ddr.m_ListRowData.Count);

                            ddr = null;
                        }
                    }

                    // A leftover odd row is sent in a final one-row record; a table with no rows
                    // gets only its DDTableAdd.
                    if (ddr != null)
                    {
                        ddList.Add(ddr);
                        if (m_Log != null && (m_DebugLog || print)) m_Log.InfoFormat("Add DDTableRowInsert to list. Join count {0}.", ddr.m_ListRowData.Count);

                        ddr = null;
                    }
                }
            }
        }

        
        /// <summary>
        /// Reused scratch list for CopyFrom, created on first use and cleared on each call; it
        /// keeps the last snapshot's records until the next copy.
        /// </summary>
        private List<DirtyData> mOtherTempDDList = null;
        /// <summary>
        /// The snapshot is taken before Clear, so copying from itself replays its own former state.
        /// Clear leaves this vessel's tables registered but empty, and TableAdd skips existing
        /// names, so such a table keeps its own column definition and receives the other's rows.
        /// Replay records nothing, so no dirty data is pending afterwards.
        /// </summary>
        public void CopyFrom(DataVessel other)
        {
            if (mOtherTempDDList == null)
                mOtherTempDDList = new List<DirtyData>();
            mOtherTempDDList.Clear();
            other.MakeSnapData(mOtherTempDDList);
            Clear();
            LoadDirtyData(mOtherTempDDList);
        }
    }
}
