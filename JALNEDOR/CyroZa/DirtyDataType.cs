namespace CyroZa
{
    /// <summary>
    /// Values are change codes sent as ushort, so existing members keep their numbers.
    /// </summary>
    public enum DirtyDataType : ushort
    {
        /// <summary>
        /// Zero means no change and is the default of an unset field.
        /// </summary>
        NullType = 0,

        VarSet = 1,
        VarDel = 2, //变量删除, 1.7.8.5新增
        VarDelAll = 3, //清除所有变量, 1.7.8.5新增

        TableAdd = 4, //新加一个表 请根据 tb_dirty_df
        TableDel = 5, //要删除一个表 请根据 tb_dirty_df
        TableClearRows = 6, //清空表中所有行 1.7.7.9新加的

        TableRowInsert = 7, //插入一行
        TableRowDel = 8,    //删除一行
        TableRowSwap = 9, //交换两行的位置 1.7.7.9新加的

        TableFieldSet = 10, //更新格子里的数据

        TableDelAll = 12, //清除所有的表 1.7.8.5新增, 协议号11已被用
    }

}
