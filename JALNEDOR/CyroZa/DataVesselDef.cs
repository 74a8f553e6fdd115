/*
 * Defines the change records that a DataVessel's state is saved and reloaded as, one class per
 * DirtyDataType. They cover named variables (set, delete, delete all) and tables (add, delete,
 * clear rows, insert, delete and swap rows, set one field). Each class returns its fixed type tag,
 * writes only its own body in Save and reads the same fields back in the same order in Load. The
 * shared header of serial number, name and type is written and read by DirtyData, which picks the
 * class to build from the type tag. Load returns 0 on success or a negative code for the failing
 * step, and appends to its lists, so it expects a freshly built object.
 */
using System;
using System.Collections.Generic;

namespace CyroZa
{
    /// <summary>
    /// Records a batch of variable assignments as name/value pairs.
    /// </summary>
    public class DDVarSet : DirtyData
    {
        public DDVarSet(uint DDSN, string DataName) : base(DDSN, DataName) { }
        public override DirtyDataType GetDDType()
        {
            return DirtyDataType.VarSet;
        }

        /// <summary>
        /// Pairs are written and read in list order, and a name that appears twice is kept twice.
        /// </summary>
        public List<NameVarTeam> m_ListData = new List<NameVarTeam>();

        /// <summary>
        /// Prints one line per pair under the header, e.g. "\n    hp, 10" for the name hp with a
        /// value that prints as 10.
        /// </summary>
        public override string ToString()
        {
            string r = HeadToString();
            for (int i = 0; i < m_ListData.Count; ++i)
            {
                NameVarTeam nvt = m_ListData[i];
                r += string.Format("\n    {0}, {1}", nvt.Name, nvt.Value.ToString());
            }


            return r;
        }

        public override void Save(XStream s)
        {
            // The count is stored as UInt16, so more than 65535 entries throws here instead of
            // letting the cast wrap (70000 would otherwise be saved as 4464).
            if (m_ListData.Count > UInt16.MaxValue) throw new Exception("Exp39309772 m_ListData is too long! Count " + m_ListData.Count.ToString());
            UInt16 count = (UInt16)m_ListData.Count;
            s.Write(count);

            // Body layout is the UInt16 count, then for each pair its name string followed by the
            // value as XVar writes it; Load must mirror this order exactly.
            for (UInt16 i = 0; i < count; ++i)
            {
                NameVarTeam nvt = m_ListData[i];
                s.Write(nvt.Name);
                nvt.Value.WriteToStream(s);
            }
        }

        public override int Load(XStream s)
        {
            UInt16 count = 0;
            // -1 means the count could not be read, -2 a name and -3 a value; entries read before
            // a failure stay in m_ListData.
            if (!s.Read(ref count)) return -1;

            for (UInt16 i = 0; i < count; ++i)
            {
                // A fresh NameVarTeam supplies an empty name and a new XVar for Read and
                // ReadFromStream to fill.
                NameVarTeam nvt = new NameVarTeam();
                if (!s.Read(ref nvt.Name)) return -2;
                if (!nvt.Value.ReadFromStream(s)) return -3;
                m_ListData.Add(nvt);
            }

            return 0;
        }
    }

    /// <summary>
    /// Records variable names to remove; the body is a UInt16 count followed by that many strings.
    /// </summary>
    public class DDVarDel : DirtyData
    {
        public DDVarDel(uint DDSN, string DataName) : base(DDSN, DataName) { }

        public override DirtyDataType GetDDType()
        {
            return DirtyDataType.VarDel;
        }

        public List<string> m_DelNameList = new List<string>();
        public override string ToString()
        {
            // Names follow a newline, each with a trailing ", ", so ["a","b"] prints as "\na, b,
            // ".
            string r = HeadToString() + "\n";
            for (int i = 0; i < m_DelNameList.Count; ++i)
            {
                r += string.Format("{0}, ", m_DelNameList[i]);
            }
            return r;
        }

        public override void Save(XStream s)
        {
            // Same 65535 limit as DDVarSet, because the count travels as UInt16.
            if (m_DelNameList.Count > UInt16.MaxValue) throw new Exception("Exp39309773 m_DelNameList is too long! Count " + m_DelNameList.Count.ToString());
            UInt16 count = (UInt16)m_DelNameList.Count;
            s.Write(count);

            for (UInt16 i = 0; i < count; ++i)
            {
                s.Write(m_DelNameList[i]);
            }
        }

        public override int Load(XStream s)
        {
            UInt16 count = 0;
            // -1 means a missing count and -2 a missing name; names are appended to any already in
            // the list.
            if (!s.Read(ref count)) return -1;

            for (UInt16 i = 0; i < count; ++i)
            {
                string str = "";

                if (!s.Read(ref str)) return -2;
                m_DelNameList.Add(str);
            }

            return 0;
        }
    }

    /// <summary>
    /// Removes every variable; the header alone carries the operation, so the body is empty.
    /// </summary>
    public class DDVarDelAll : DirtyData
    {
        public DDVarDelAll(uint DDSN, string DataName) : base(DDSN, DataName) { }
        public override DirtyDataType GetDDType()
        {
            return DirtyDataType.VarDelAll;
        }

        public override string ToString()
        {
            return HeadToString();
        }

        /// <summary>
        /// Nothing to write because DirtyData writes the header, and Load reads nothing back to
        /// match.
        /// </summary>
        public override void Save(XStream s)
        {
        }

        public override int Load(XStream s)
        {
            return 0;
        }
    }

    /// <summary>
    /// Adds the table named in the header; its only body field is the column type description
    /// string.
    /// </summary>
    public class DDTableAdd : DirtyData
    {
        public DDTableAdd(uint DDSN, string DataName) : base(DDSN, DataName) { }

        public override DirtyDataType GetDDType()
        {
            return DirtyDataType.TableAdd;
        }
        /// <summary>
        /// Written and read as one string; its inner format is left to the code that builds and
        /// applies it.
        /// </summary>
        public string m_ColTypeInfo = "";

        public override string ToString()
        {
            return HeadToString() + "\n    " + m_ColTypeInfo;
        }

        public override void Save(XStream s)
        {
            s.Write(m_ColTypeInfo);
        }

        public override int Load(XStream s)
        {
            if (!s.Read(ref m_ColTypeInfo)) return -2;
            return 0;
        }
    }

    /// <summary>
    /// Removes every table, so it carries no name: the header gets an empty string, and on load
    /// LoadDirtyDataList rebuilds it from the serial number alone, ignoring any stored name.
    /// </summary>
    public class DDTableDelAll : DirtyData
    {
        public DDTableDelAll(uint DDSN) : base(DDSN, "") { }
        public override DirtyDataType GetDDType()
        {
            return DirtyDataType.TableDelAll;
        }

        public override string ToString()
        {
            return HeadToString();
        }

        public override void Save(XStream s)
        {
        }

        public override int Load(XStream s)
        {
            return 0;
        }
    }

    /// <summary>
    /// Deletes the table named in the header; like the other empty-body records it writes and reads
    /// nothing more.
    /// </summary>
    public class DDTableDel : DirtyData
    {
        public DDTableDel(uint DDSN, string DataName) : base(DDSN, DataName) { }
        public override DirtyDataType GetDDType()
        {
            return DirtyDataType.TableDel;
        }
        public override string ToString()
        {
            return HeadToString();
        }

        public override void Save(XStream s)
        {
        }

        public override int Load(XStream s)
        {
            return 0;
        }
    }

    /// <summary>
    /// Empties the rows of the table named in the header; the body is empty.
    /// </summary>
    public class DDTableClearRows : DirtyData
    {
        public DDTableClearRows(uint DDSN, string DataName) : base(DDSN, DataName) { }
        public override DirtyDataType GetDDType()
        {
            return DirtyDataType.TableClearRows;
        }

        public override string ToString()
        {
            return HeadToString();
        }

        public override void Save(XStream s)
        {
        }

        public override int Load(XStream s)
        {
            return 0;
        }
    }

    /// <summary>
    /// Inserts one or more rows at m_Pos in the table named by the header.
    /// </summary>
    public class DDTableRowInsert : DirtyData
    {
        public DDTableRowInsert(uint DDSN, string DataName) : base(DDSN, DataName) { }
        public override DirtyDataType GetDDType()
        {
            return DirtyDataType.TableRowInsert;
        }

        public int m_Pos = 0;
        /// <summary>
        /// Each entry is one row's field values in column order; rows may differ in length because
        /// each row stores its own column count.
        /// </summary>
        public List<RowDataToInsert> m_ListRowData = new List<RowDataToInsert>(4);

        public override string ToString()
        {
            // Prints the position, then one line per row with each field followed by a comma.
            string r = HeadToString() + "\n    Insert pos : " + m_Pos.ToString();

            for (int i = 0; i < m_ListRowData.Count; ++i)
            {
                r += "\n    ";
                RowDataToInsert rdti = m_ListRowData[i];
                for (int j = 0; j < rdti.m_FieldValues.Count; ++j)
                {
                    r += string.Format("{0},", rdti.m_FieldValues[j]);
                }

            }

            return r;
        }

        public override void Save(XStream s)
        {
            // Layout is an int position, a UInt16 row count, then per row a UInt16 column count
            // and that many XVar values; two rows of three fields give int, 2, 3, v, v, v, 3, v,
            // v, v.
            s.Write(m_Pos);
            UInt16 row_count = (UInt16)m_ListRowData.Count;


            s.Write(row_count);

            for (UInt16 row = 0; row < row_count; ++row)
            {
                RowDataToInsert rdti = m_ListRowData[row];

                UInt16 col_count = (UInt16)rdti.m_FieldValues.Count;

                s.Write(col_count);
                for (UInt16 col = 0; col < col_count; ++col)
                {
                    XVar xv = rdti.m_FieldValues[col];
                    xv.WriteToStream(s);
                }

            }
        }

        public override int Load(XStream s)
        {
            // -2 means the position failed, -3 the row count, -4 a row's column count and -5 a
            // field value; rows completed before a failure remain in m_ListRowData.
            if (!s.Read(ref m_Pos)) return -2;
            UInt16 count = 0;
            if (!s.Read(ref count)) return -3;

            for (UInt16 i = 0; i < count; ++i)
            {
                RowDataToInsert rdti = new RowDataToInsert();
                UInt16 count2 = 0;
                if (!s.Read(ref count2)) return -4;

                for (UInt16 j = 0; j < count2; ++j)
                {
                    // Each field gets its own new XVar for ReadFromStream to fill.
                    XVar v = new XVar();
                    if (!v.ReadFromStream(s)) return -5;
                    rdti.m_FieldValues.Add(v);
                }
                m_ListRowData.Add(rdti);
            }

            return 0;
        }
    }

    /// <summary>
    /// Deletes the row at m_Pos of the named table; the body is that single int.
    /// </summary>
    public class DDTableRowDel : DirtyData
    {
        public DDTableRowDel(uint DDSN, string DataName) : base(DDSN, DataName) { }

        public override DirtyDataType GetDDType()
        {
            return DirtyDataType.TableRowDel;
        }

        public int m_Pos = 0;

        public override string ToString()
        {
            string r = HeadToString() +  "\n    Del pos: " + m_Pos.ToString();
            return r;
        }

        public override void Save(XStream s)
        {
            s.Write(m_Pos);
        }

        public override int Load(XStream s)
        {
            if (!s.Read(ref m_Pos)) return -1;
            return 0;
        }
    }

    /// <summary>
    /// Swaps rows m_RowA and m_RowB of the named table; both ints are written and read in that
    /// order, and Load fails with -1 or -2 respectively.
    /// </summary>
    public class DDTableRowSwap : DirtyData
    {
        public DDTableRowSwap(uint DDSN, string DataName) : base(DDSN, DataName) { }
        public override DirtyDataType GetDDType()
        {
            return DirtyDataType.TableRowSwap;
        }
        public int m_RowA;
        public int m_RowB;

        public override string ToString()
        {
            string r = HeadToString();
            r += string.Format("\n    Rows : {0} , {1}", m_RowA, m_RowB);

            return r;
        }

        public override void Save(XStream s)
        {
            s.Write(m_RowA);
            s.Write(m_RowB);
        }

        public override int Load(XStream s)
        {
            if (!s.Read(ref m_RowA)) return -1;
            if (!s.Read(ref m_RowB)) return -2;
            return 0;
        }

    }

    /// <summary>
    /// Sets one cell of the named table, addressed by row then column, to m_Value.
    /// </summary>
    public class DDTableFieldSet : DirtyData
    {
        public DDTableFieldSet(uint DDSN, string DataName) : base(DDSN, DataName) {}
        public override DirtyDataType GetDDType()
        {
            return DirtyDataType.TableFieldSet;
        }

        public int m_Row;
        public int m_Col;
        /// <summary>
        /// Built up front so Load can fill it in place through ReadFromStream.
        /// </summary>
        public XVar m_Value = new XVar();

        public override string ToString()
        {
            string r = HeadToString();
            r += string.Format("\n    Row {0}, col {1}, value {2}", m_Row, m_Col, m_Value.ToString());

            return r;
        }

        public override void Save(XStream s)
        {
            s.Write(m_Row);
            s.Write(m_Col);
            m_Value.WriteToStream(s);
        }

        /// <summary>
        /// -1 means the row failed, -2 the column and -3 the value, following the write order in
        /// Save.
        /// </summary>
        public override int Load(XStream s)
        {
            if (!s.Read(ref m_Row)) return -1;
            if (!s.Read(ref m_Col)) return -2;
            if (!m_Value.ReadFromStream(s)) return -3;


            return 0;
        }
    }

}
