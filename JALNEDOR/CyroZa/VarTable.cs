/*
 * A typed table of XVar rows with named columns. VarTable keeps its column definitions in a list,
 * a name-to-index map and a "name:type" text form, and keeps its rows in order as VarTableRow
 * objects. Columns come from AddCol, a ColTypeInfo list or a parsed definition string. Rows are
 * added by InsertRow or cloned from another table by CopyRowFromTable, which copies each XVar
 * through an XStream. SetField checks the value's type against the column, and both SetField and
 * GetField log failures instead of throwing.
 */
using System.Collections.Generic;
using System;
using System.Linq;

namespace CyroZa
{
    /// <summary>
    /// An immutable name and type pair describing one column.
    /// </summary>
    public class ColTypeInfo
    {
        public ColTypeInfo(string col_name, VarType col_type)
        {
            m_ColName = col_name;
            m_ColType = col_type;
        }
        private string m_ColName;
        private VarType m_ColType;
        public string colName
        {
            get
            {
                return m_ColName;
            }
        }
        public VarType colType
        {
            get
            {
                return m_ColType;
            }
        }

        public override string ToString()
        {
            return string.Format("'{0}'-{1}", m_ColName, m_ColType);
        }
    }

    /// <summary>
    /// One table row; its list is indexed by column position.
    /// </summary>
    class VarTableRow
    {
        internal List<XVar> m_RowData;
        /// <summary>
        /// Scratch stream that CloneData reuses for every cell.
        /// </summary>
        XStream mTempStream = new XStream();

        /// <summary>
        /// Two rows are equal when both are null, or when their lists have the same count and each
        /// pair of cells is equal under XVar's != operator.
        /// </summary>
        public static bool operator ==(VarTableRow a, VarTableRow b)
        {
            if (((object)a) == null) return (((object)b) == null);
            if (((object)b) == null) return (((object)a) == null);

            if (a.m_RowData == null)
            {
                return (b.m_RowData == null);
            }

            if (a.m_RowData.Count != b.m_RowData.Count) return false;

            for (int i = 0; i < a.m_RowData.Count; ++i)
            {
                if (a.m_RowData[i] != b.m_RowData[i])
                {
                    return false;
                }
            }

            return true;
        }

        public static bool operator !=(VarTableRow a, VarTableRow b)
        {
            return !(a == b);
        }

        /// <summary>
        /// Joins the cells with commas and prints null cells as "null". For example, three cells
        /// with the middle one null give "&lt;a&gt;,null,&lt;c&gt;".
        /// </summary>
        public override string ToString()
        {
            string rt = "";

            for (int i = 0; i < m_RowData.Count; ++i)
            {
                if (i > 0) rt += ",";
                XVar t = m_RowData[i];
                if (t == (XVar)null) rt += "null";
                else rt += m_RowData[i].ToString();
            }

            return rt;
        }

        /// <summary>
        /// Deep-copies each cell by writing it to the reused stream, rewinding to 0 and reading it
        /// into a new XVar, so the copy shares no XVar with this row. The stream is reset before
        /// every cell.
        /// </summary>
        public List<XVar> CloneData()
        {
            List<XVar> list = new List<XVar>();
            if (null != m_RowData)
            {
                for (int i = 0; i < m_RowData.Count; ++i)
                {
                    XVar new_xv = m_RowData[i];

                    mTempStream.Reset();
                    new_xv.WriteToStream(mTempStream);
                    mTempStream.Position = 0;

                    XVar xv2 = new XVar();
                    xv2.ReadFromStream(mTempStream);

                    list.Add(xv2);
                }

            }
            return list;
        }



    }


    public class VarTable
    {
        public const int MAX_COL_COUNT = 100;
        List<ColTypeInfo> m_ListColTypeInfo = new List<ColTypeInfo>(0);
        List<VarTableRow> m_ListRowData = new List<VarTableRow>(0);
        /// <summary>
        /// Text form of the column definitions; == compares it, and log messages print it.
        /// </summary>
        string m_ColTypeInfoStr = "";

        /// <summary>
        /// Maps a column name to its position in m_ListColTypeInfo.
        /// </summary>
        Dictionary<string, int> m_DicColNameToIndex = new Dictionary<string, int>();

        public VarTable()
        {
        }


        /// <summary>
        /// Equal when the definition strings match and the rows match one by one in order; the
        /// column lists themselves are not compared.
        /// </summary>
        public static bool operator ==(VarTable a, VarTable b)
        {
            if (((object)a) == null) return (((object)b) == null);
            if (((object)b) == null) return (((object)a) == null);
            if (a.m_ColTypeInfoStr != b.m_ColTypeInfoStr) return false;

            if (a.m_ListRowData.Count != b.m_ListRowData.Count) return false;

            for (int i = 0; i < a.m_ListRowData.Count; ++i)
            {
                VarTableRow ar = a.m_ListRowData[i];
                VarTableRow br = b.m_ListRowData[i];
                if (ar != br) return false;
            }

            return true;
        }

        public static bool operator !=(VarTable a, VarTable b)
        {
            return !(a == b);
        }

        /// <summary>
        /// Empties the columns, rows, definition string and name map, unlike Clear, which drops
        /// only the rows.
        /// </summary>
        public void Reset()
        {
            m_ListColTypeInfo.Clear();
            m_ListRowData.Clear();
            m_ColTypeInfoStr = "";
            m_DicColNameToIndex.Clear();
        }

        public List<ColTypeInfo> GetColTypeInfoList()
        {
            return m_ListColTypeInfo;
        }

        /// <summary>
        /// Always returns 0. A repeated name keeps both columns, and the map points to the newer
        /// one. m_ColTypeInfoStr is not updated here; only the list constructor calls
        /// UpdateColTypeInfoStr after adding.
        /// </summary>
        public int AddCol(string ColName, VarType ColType)
        {
            ColTypeInfo cti = new ColTypeInfo(ColName, ColType);
            m_ListColTypeInfo.Add(cti);
            m_DicColNameToIndex[ColName] = m_ListColTypeInfo.Count - 1;
            return 0;
        }

        /// <summary>
        /// Builds "name:type" parts joined by commas. For example, columns hp and mp give
        /// "hp:&lt;type&gt;,mp:&lt;type&gt;", with each type taken from VarTypeToString.
        /// </summary>
        void UpdateColTypeInfoStr()
        {
            m_ColTypeInfoStr = "";
            for (int i = 0; i < m_ListColTypeInfo.Count; ++i)
            {
                if (i > 0) m_ColTypeInfoStr += ",";
                ColTypeInfo cti = m_ListColTypeInfo[i];
                m_ColTypeInfoStr += cti.colName;
                m_ColTypeInfoStr += ":";
                m_ColTypeInfoStr += VarDefine.Inst().VarTypeToString(cti.colType);
            }
        }

        public VarTable(List<ColTypeInfo> col_info_list)
        {
            for (int i = 0; i < col_info_list.Count; ++i)
            {
                ColTypeInfo cti = col_info_list[i];
                AddCol(cti.colName, cti.colType);
            }
            UpdateColTypeInfoStr();
        }

        /// <summary>
        /// Keeps the given text as the definition string. Each comma-separated part must be
        /// "name:type". A missing name, an unknown type or the wrong number of colons throws, and a
        /// repeated name throws from Dictionary.Add.
        /// </summary>
        public VarTable(string ColDefine)
        {
            m_ColTypeInfoStr = ColDefine;

            string[] arr = ColDefine.Split(',');
            for (int i = 0; i < arr.Length; ++i)
            {
                // An empty part ends parsing, so "a:T,,b:T" defines only column a, and an empty
                // string defines no columns.
                if (arr[i].Length == 0) return;
                string[] ColInfo = arr[i].Split(':');
                if (2 == ColInfo.Length)
                {

                    // [---]     ColName:(byte)type
                    string col_name = ColInfo[0];
                    if (col_name.Length == 0) throw new Exception(string.Format("Invalid ColDefine: {0}, Col {1}", ColDefine, i));
                    VarType t = VarDefine.Inst().StringToVarType(ColInfo[1]);
                    if (t == VarType.Null) throw new Exception(string.Format("Invalid ColDefine: {0}, Col {1}", ColDefine, i));

                    ColTypeInfo cti = new ColTypeInfo(col_name, t);
                    m_ListColTypeInfo.Add(cti);
                    m_DicColNameToIndex.Add(col_name, i);

                }
                else throw new Exception("Invalid ColDefine:" + ColDefine + " col:" + arr[i]);
            }

        }

        public int GetColCount()
        {
            return m_ListColTypeInfo.Count;
        }

        /// <summary>
        /// On a miss, logs the table definition and the column name and returns -1.
        /// </summary>
        public int GetColIndex(string col_name)
        {
            int rt = -1;

            if (!m_DicColNameToIndex.TryGetValue(col_name, out rt))
            {
                LogHelper.ErrorFormat("Exp3839092 Find col failed. tbl def '{0}', col '{1}'.", m_ColTypeInfoStr, col_name);
                rt = -1;
            }
            return rt;


        }

        public int GetRowCount()
        {
            return m_ListRowData.Count;
        }

        public string RowToString(int row)
        {
            VarTableRow vtr = GetRow(row);
            if (null == vtr) return "";
            return vtr.ToString();
        }


        public ColTypeInfo GetColTypeInfo(int Col)
        {
            if (Col < 0 || Col >= m_ListColTypeInfo.Count) return null;
            return m_ListColTypeInfo[Col];
        }
        public string GetColTypeInfoStr()
        {
            return m_ColTypeInfoStr;
        }


        /// <summary>
        /// Returns null for a row outside [0, row count).
        /// </summary>
        internal VarTableRow GetRow(int Row)
        {
            if (Row < 0 || Row >= m_ListRowData.Count) return null;
            return m_ListRowData[Row];
        }

        /// <summary>
        /// 对数据进行复位，但不是所有其他数据
        /// </summary>
        public void Clear()
        {
            m_ListRowData.Clear();
        }

        /// <summary>
        /// Returns 0 when the column counts, row counts and every row match; each kind of mismatch
        /// returns its own nonzero code. Column names and types are not compared.
        /// </summary>
        public int Compare(VarTable other)
        {
            if (m_ListColTypeInfo.Count != other.m_ListColTypeInfo.Count) return 275;
            if (m_ListRowData.Count != other.m_ListRowData.Count) return 277;

            for (int i = 0; i < m_ListRowData.Count; ++i)
            {
                VarTableRow vtr = m_ListRowData[i];
                VarTableRow vtr2 = other.m_ListRowData[i];
                if (vtr != vtr2) return 292;
            }

            return 0;
        }

        /// <summary>
        /// Returns 246001 when the source row doesn't exist. Otherwise the cloned row goes through
        /// InsertRow, so the default of -1 appends it.
        /// </summary>
        public int CopyRowFromTable(VarTable src, int src_row, int my_insert_pos = -1)
        {
            VarTableRow r = src.GetRow(src_row);
            if (null == r) return 246001;

            List<XVar> list = r.CloneData();
            return InsertRow(my_insert_pos, list);
        }

        /// <summary>
        /// The list is stored as given, not copied, and neither its length nor its types are
        /// checked against the columns. A position outside [0, count) appends: with 3 rows, -1, 3
        /// or 10 all place the row at index 3, while 1 shifts the old rows 1 and 2 down.
        /// </summary>
        public int InsertRow(int InsertPos, List<XVar> RowData)
        {
            VarTableRow vtr = new VarTableRow();
            vtr.m_RowData = RowData;
            if (InsertPos < 0 || InsertPos >= m_ListRowData.Count)
            {
                m_ListRowData.Add(vtr);
            }
            else
            {
                m_ListRowData.Insert(InsertPos, vtr);
            }

            return 0;
        }

        /// <summary>
        /// List.RemoveAt throws for a position outside [0, count); otherwise this returns 0.
        /// </summary>
        public int DelRow(int Pos)
        {
            m_ListRowData.RemoveAt(Pos);

            return 0;
        }

        /// <summary>
        /// Returns the first row whose cell in the named column equals the value under XVar's ==.
        /// Returns -1 if the column is unknown or no row matches.
        /// </summary>
        public int FindRow(string field_name, XVar field_value)
        {
            int col = GetColIndex(field_name);
            if (col < 0) return -1;

            for (int i = 0; i < m_ListRowData.Count; ++i)
            {
                VarTableRow vtr = m_ListRowData[i];
                if (vtr.m_RowData[col] == field_value)
                    return i;
            }

            return -1;
        }

        /// <summary>
        /// Returns -1 if either index is out of range; swapping a row with itself is allowed.
        /// </summary>
        public int SwapRow(int a, int b)
        {
            if (a < 0 || a >= m_ListRowData.Count) return -1;
            if (b < 0 || b >= m_ListRowData.Count) return -1;

            VarTableRow t = m_ListRowData[a];
            m_ListRowData[a] = m_ListRowData[b];
            m_ListRowData[b] = t;


            return 0;
        }

        /// <summary>
        /// The value's type must equal the column type exactly. Any range or type failure is thrown
        /// inside the try and only logged, so the caller gets no signal and the cell stays
        /// unchanged.
        /// </summary>
        public void SetField(int row, int col, XVar value)
        {
            try
            {
                if (row < 0 || row >= m_ListRowData.Count)
                    throw new Exception(string.Format("Exp490491 Invalid row {0}.", row));
                if (col < 0 || col >= m_ListColTypeInfo.Count)
                    throw new Exception(string.Format("Exp490493 Invalid col {0}.", col));

                VarTableRow vtr = m_ListRowData[row];
                ColTypeInfo cti = m_ListColTypeInfo[col];
                if (cti.colType != value.Type)
                    throw new Exception(string.Format("Exp39278987 Invalid type '{0}' for col {1}, tbl define '{2}'.", value.Type, col, m_ColTypeInfoStr));

                vtr.m_RowData[col] = value;
            }
            catch (Exception)
            {
                LogHelper.ErrorFormat("Exp8914001 Row {0}, col {1}, v '{2}'. Table def '{3}'.", row, col, value, GetColTypeInfoStr());
            }
        }

        /// <summary>
        /// 取出一个表当中的XVar，不允许修改的。如果要改，调用SetField
        /// </summary>
        /// <param name="row"></param>
        /// <param name="col"></param>
        public XVar GetField(int row, int col)
        {
            try
            {
                if (row < 0 || row >= m_ListRowData.Count) return null;
                if (col < 0 || col >= m_ListColTypeInfo.Count) return null;

                VarTableRow vtr = m_ListRowData[row];

                // Also guards rows whose list is shorter than the column count, such as a row
                // inserted with fewer cells.
                if (col < 0 || col >= vtr.m_RowData.Count) return null;
                XVar v = vtr.m_RowData[col];

                return v;
            }
            catch (Exception)
            {
                LogHelper.ErrorFormat("Exp8914002 Row {0}, col {1}, {2}. Table def '{3}'.", row, col, "", GetColTypeInfoStr());
            }

            return null;
        }
    }


}
