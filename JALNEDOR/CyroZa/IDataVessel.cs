/*
 * Interface for a container of named variables and named tables of typed cells. Tables are
 * addressed by name, then row, then column index or column name. Variables are addressed by name
 * alone. Values move as XVar or through per-type helpers. Listing methods fill a collection the
 * caller passes, while count and lookup methods return their answer directly.
 */
using System.Collections.Generic;
using IntMath;

namespace CyroZa
{
    public interface IDataVessel
    {
        //只改变变量和表格的数据, 不改影脏标记和影响IDataFlag
        void Clear(bool keep_dirty_data);
        /// <summary>
        /// Puts table names into the caller's collection rather than returning a new one.
        /// </summary>
        void TableGetAllNames(ICollection<string> name_list);

        //删除所有表
        void TableDelAll();

        /// <summary>
        /// Two ways to declare a table's columns: a list of ColTypeInfo entries, or one string
        /// describing them.
        /// </summary>
        int TableAdd(string Name, List<ColTypeInfo> ColTypeInfoList);
        int TableAdd(string Name, string ColTypeInfo);
        void TableClear(string Name);

        /// <summary>有多少张表</summary>
        int TableCount();

        void TableDel(string Name);
        /// <summary>
        /// Index-based reads: one form returns the cell as XVar, the others as a specific type.
        /// </summary>
        XVar TableFieldGet(string Name, int Row, int Col);
        bool TableFieldGetBool(string Name, int Row, int Col);
        dfloat TableFieldGetFloat(string Name, int Row, int Col);
        double TableFieldGetDouble(string Name, int Row, int Col);
        int TableFieldGetInt(string Name, int Row, int Col);
        long TableFieldGetLong(string Name, int Row, int Col);
        string TableFieldGetStr(string Name, int Row, int Col);
        uint TableFieldGetUInt(string Name, int Row, int Col);
        ulong TableFieldGetULong(string Name, int Row, int Col);
        /// <summary>
        /// The same typed reads, with the column named instead of indexed.
        /// </summary>
        bool TableFieldGetBool(string Name, int Row, string ColName);
        dfloat TableFieldGetFloat(string Name, int Row, string ColName);
        double TableFieldGetDouble(string Name, int Row, string ColName);
        int TableFieldGetInt(string Name, int Row, string ColName);
        long TableFieldGetLong(string Name, int Row, string ColName);
        string TableFieldGetStr(string Name, int Row, string ColName);
        uint TableFieldGetUInt(string Name, int Row, string ColName);
        ulong TableFieldGetULong(string Name, int Row, string ColName);
        /// <summary>
        /// Writes one cell; the overload below names the column instead of indexing it.
        /// </summary>
        void TableFieldSet(string Name, int Row, int Col, XVar value);
        void TableFieldSet(string Name, int Row, string ColName, XVar value);
        void TableFieldSetBool(string Name, int Row, int Col, bool v);
        void TableFieldSetFloat(string Name, int Row, int Col, dfloat v);
        void TableFieldSetInt(string Name, int Row, int Col, int v);
        void TableFieldSetLong(string Name, int Row, int Col, long v);
        void TableFieldSetStr(string Name, int Row, int Col, string v);
        void TableFieldSetUInt(string Name, int Row, int Col, uint v);
        void TableFieldSetULong(string Name, int Row, int Col, ulong v);
        void TableFieldSetBool(string Name, int Row, string ColName, bool v);
        void TableFieldSetFloat(string Name, int Row, string ColName, dfloat v);
        void TableFieldSetInt(string Name, int Row, string ColName, int v);
        void TableFieldSetLong(string Name, int Row, string ColName, long v);
        void TableFieldSetStr(string Name, int Row, string ColName, string v);
        void TableFieldSetUInt(string Name, int Row, string ColName, uint v);
        void TableFieldSetULong(string Name, int Row, string ColName, ulong v);
        bool TableFind(string Name);

        //返回表格的所有列的类型
        int TableGetAllColType(string Name, List<VarType> list_type);

        //列类型
        int TableGetColTypeInfoList(string Name, List<ColTypeInfo> cti_list);

        //列数
        int TableGetColCount(string Name);

        /// <summary>
        /// These two translate between a column's name and its index in the named table.
        /// </summary>
        int TableGetColIndex(string Name, string ColName);
        string TableGetColName(string Name, int Col);

        VarType TableGetColType(string Name, int Col);

        //行数
        int TableGetRowCount(string Name);

        /// <summary>查找表中的某一行</summary>
        /// <param name="tbl_name">表名</param>
        /// <param name="field_name">字段名, 一般是第一列</param>
        /// <param name="field_value">字段值</param>
        /// <returns></returns>
        int TableRowFind(string tbl_name, string field_name, XVar field_value);

        /// <summary>
        /// Removes the row at the given index from the named table.
        /// </summary>
        void TableRowDel(string Name, int Row);
        /// <summary>
        /// Inserts a row at InsertPos from a list of XVar cell values.
        /// </summary>
        void TableRowInsert(string Name, int InsertPos, List<XVar> Data);
        /// <summary>
        /// The same insertion, with cell values passed as loose params objects.
        /// </summary>
        void TableRowInsert(string Name, int InsertPos, params object[] list);
        /// <summary>
        /// Inserts a row at InsertPos without supplying any cell values.
        /// </summary>
        void TableRowInsertEmpty(string Name, int InsertPos);
        //交换两行的数据, 新加的方法
        void TableRowSwap(string Name, int RowA, int RowB);

        /// <summary>
        /// Puts variable names into the caller's collection; VarCount gives how many there are.
        /// </summary>
        void VarGetAllNames(ICollection<string> name_list);
        int VarCount();

        void VarDel(string Name);
        void VarDelAll();


        bool VarFind(string Name);

        /// <summary>
        /// Returns a variable's VarType, so callers can pick the matching typed getter.
        /// </summary>
        VarType VarGetType(string Name);

        /// <summary>
        /// Typed reads take a fallback def. Only the dfloat read has no default for it, so callers
        /// must always pass one.
        /// </summary>
        bool VarGetBool(string Name, bool def = false);
        dfloat VarGetFloat(string Name, dfloat def);
        int VarGetInt(string Name, int def = 0);
        long VarGetLong(string Name, long def = 0);
        string VarGetStr(string Name, string def = "");
        uint VarGetUInt(string Name, uint def = 0);
        ulong VarGetULong(string Name, ulong def = 0);

        /// <summary>
        /// The vector read takes no fallback argument.
        /// </summary>
        DVector3 VarGetVector3(string Name);

        /// <summary>
        /// One typed write per value kind; VarSetValue takes a ready XVar.
        /// </summary>
        void VarSetBool(string Name, bool v);
        void VarSetFloat(string Name, dfloat v);
        void VarSetInt(string Name, int v);
        void VarSetLong(string Name, long v);
        void VarSetStr(string Name, string v);
        void VarSetUInt(string Name, uint v);
        void VarSetULong(string Name, ulong v);
        void VarSetValue(string Name, XVar value);
        void VarSetVector3(string Name, DVector3 v);
    }

}
