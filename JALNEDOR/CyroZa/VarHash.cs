/*
 * Two maps keyed by name: VarHash holds XVar values and VarTableHash holds VarTable values, each
 * stored in a small item that repeats its name. Both refuse duplicate adds, while VarHash.SetVar
 * updates an entry or adds it. Equality first compares counts, then looks up every key of one map
 * in the other. ToString prints one line per entry, with table rows listed under their header.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CyroZa
{
    class ItemVar
    {
        public string  m_Name;
        public XVar    m_Var;

        public ItemVar(string Name, XVar v)
        {
            m_Name = Name;
            m_Var = v;
        }

    }


    class VarHash
    {
        /// <summary>
        /// The key and ItemVar.m_Name are set to the same name on add.
        /// </summary>
        private Dictionary<string,ItemVar> m_dic = new Dictionary<string,ItemVar>();// name, var

        public VarHash()
        {

        }
        /// <summary>
        /// Equal when the counts match and every key maps to an item with the same name and a value
        /// equal under XVar's != operator. Equal counts plus one-way containment cover both
        /// directions.
        /// </summary>
        public override bool Equals(object obj)
        {
            VarHash other = obj as VarHash;
            if (other == null) { return false; }
            if (m_dic.Count != other.m_dic.Count) { return false; }

            foreach (KeyValuePair<string, ItemVar> pair in m_dic)
            {
                string key = pair.Key;
                ItemVar item_var_1 = pair.Value;
                ItemVar item_var_2 = null;
                other.m_dic.TryGetValue(key, out item_var_2);
                if (item_var_2 == null) { return false; }
                if (item_var_1.m_Name != item_var_2.m_Name) { return false; }
                if (item_var_1.m_Var != item_var_2.m_Var) { return false; }

            }

            return true;


        }
        /// <summary>
        /// Each entry gives one line of type name, key and quoted value, such as "&lt;type&gt;,
        /// 'x','&lt;value&gt;'" for a var named x.
        /// </summary>
        public override string ToString()
        {
            string result = "";
            foreach (KeyValuePair<string, ItemVar> pair in m_dic)
            {
                XVar v = pair.Value.m_Var;
                result += string.Format("{0}, '{1}','{2}'\n",
                    VarDefine.Inst().VarTypeToString(v.Type),
                    pair.Key,
                    v.ToString()); ;
            }
            return result;
        }

        /// <summary>
        /// An empty name throws; an absent name is ignored.
        /// </summary>
        public void DelVar(string Name)
        {
            if (Name == "") throw new Exception("Exp49494048 Name is empty!");
            m_dic.Remove(Name);
        }
        public void Clear()
        {
            m_dic.Clear();
        }

        public int Count()
        {
            return m_dic.Count;
        }

        public bool HasVar(string Name)
        {
            return m_dic.ContainsKey(Name);
        }
        /// <summary>
        /// Throws on an existing name; SetVar is the way to overwrite.
        /// </summary>
        public void AddVar(string Name, XVar v)
        {
            if (m_dic.ContainsKey(Name)) throw new Exception(
                string.Format("Add var duplicate! name {0}", Name)
                );
            ItemVar item = new ItemVar(Name, v);
            m_dic.Add(Name, item);
        }
        public void SetVar(string Name, XVar v)
        {
            // An existing name keeps its ItemVar and only its value changes, so anything holding
            // that item sees the new value.
            if (m_dic.ContainsKey(Name)) m_dic[Name].m_Var = v;
            else AddVar(Name, v);
        }

        /// <summary>
        /// Returns null for an absent name, so callers can't tell that case from a stored null.
        /// </summary>
        public XVar GetVar(string Name)
        {
            if (m_dic.ContainsKey(Name)) return m_dic[Name].m_Var;
            else return null;

        }

        /// <summary>
        /// Appends to the caller's collection without clearing it.
        /// </summary>
        public void GetAllNames(ICollection<string> list)
        {
            foreach (KeyValuePair<string, ItemVar> pair in m_dic)
            {
                list.Add(pair.Key);
            }
        }


    }

    class ItemVarTable
    {
        public string   m_Name;
        public VarTable m_Table;

        public ItemVarTable(string Name, VarTable v)
        {
            m_Name = Name;
            m_Table = v;
        }

    }
    
    class VarTableHash
    {
        private Dictionary<string, ItemVarTable> m_dic = new Dictionary<string, ItemVarTable>();// name, var

        public VarTableHash()
        {

        }

        /// <summary>
        /// Uses the same count check and key-by-key walk as VarHash.Equals. Each pair of tables
        /// must match under both VarTable == (definition string and rows) and Compare (column count
        /// and rows).
        /// </summary>
        public override bool Equals(object obj)
        {
            VarTableHash other = obj as VarTableHash;
            if (other == null) return false;
            if (m_dic.Count != other.m_dic.Count) { return false; }

            foreach (KeyValuePair<string, ItemVarTable> pair in m_dic)
            {
                string key = pair.Key;
                ItemVarTable item_tab1 = pair.Value;
                ItemVarTable item_tab2 = null;
                other.m_dic.TryGetValue(key, out item_tab2);
                if (item_tab2 == null) { return false; }
                if (item_tab1.m_Name != item_tab2.m_Name) { return false; }
                if (item_tab1.m_Table != item_tab2.m_Table) { return false; }
                if (item_tab1.m_Table.Compare(item_tab2.m_Table) != 0) { return false; }
                
            }
            

            return true;
        }

        /// <summary>
        /// Each table gives a header with its name and definition string, then one indented line
        /// per row. Every cell is followed by '|', and null cells print as '???', so two cells a
        /// and b give "    a|b|".
        /// </summary>
        public override string ToString()
        {
            string result = "";
            foreach (KeyValuePair<string, ItemVarTable> pair in m_dic)
            {
                VarTable tab = pair.Value.m_Table;
                result += string.Format("Table '{0}', '{1}' \n",
                    pair.Key,
                    tab.GetColTypeInfoStr());

                for (int i = 0; i < tab.GetRowCount(); ++i)
                {
                    result += "    ";
                    for (int j = 0; j < tab.GetColCount(); ++j)
                    {
                        XVar v = tab.GetField(i,j);
                        if (null != v) result += v.ToString();
                        else result += "???";
                        result += "|";
                    }
                    result += "\n";
                }
            }
            return result;
        }

        public int Count()
        {
            return m_dic.Count;
        }

        /// <summary>
        /// An absent name is ignored.
        /// </summary>
        public void DelTable(string Name)
        {
            if (m_dic.ContainsKey(Name)) m_dic.Remove(Name);
        }
        public void Clear()
        {
            m_dic.Clear();
        }

        public bool HasTable(string Name)
        {
            return m_dic.ContainsKey(Name);
        }
        public void AddTable(string Name, VarTable t)
        {
            if (m_dic.ContainsKey(Name)) throw new Exception(
                string.Format("Duplicate adding table {0}", Name)
                );
            ItemVarTable item = new ItemVarTable(Name, t);
            m_dic.Add(Name, item);
        }

        /// <summary>
        /// An absent name logs an error with the current stack trace and returns null.
        /// </summary>
        public VarTable GetTable(string Name)
        {
            if (m_dic.ContainsKey(Name))
            {
                VarTable tab = m_dic[Name].m_Table;
                return tab;
            }
            else
            {
                JALNEDOR.Singleton<LogHelper>.Inst.Log.ErrorFormat(string.Format("Exp303981 Can't find table {0}.", Name));
                JALNEDOR.Singleton<LogHelper>.Inst.Log.Error(Environment.StackTrace);
                return null;
            }
        }

        public void GetAllNames(ICollection<string> list)
        {
            foreach (KeyValuePair<string, ItemVarTable> pair in m_dic) list.Add(pair.Key);
        }



    }
}
