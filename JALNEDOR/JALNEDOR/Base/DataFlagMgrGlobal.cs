/*
 * Owns one DataFlagMgr, created with this object and exposed read-only through dataFlagMgr.
 */
using CyroZa;
namespace JALNEDOR.Base
{
    // 全局的脏数据管理器
    public class DataFlagMgrGlobal
    {
        DataFlagMgr mDataFlagMgr = new DataFlagMgr();
        public DataFlagMgr dataFlagMgr { get { return mDataFlagMgr; } }

    }
}
