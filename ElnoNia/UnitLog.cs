/*
 * Keeps a bounded in-memory list of unit log lines, added only while the debug AppendUnitLog
 * switch is on, and prints the newest lines through LogHelper on request. DummyUnitLog makes
 * appending and printing do nothing. It doesn't override ClearUnitLog or InfoAndAppendUnitLog, so
 * InfoAndAppendUnitLog still writes its info line.
 */
using System;
using System.Collections.Generic;
using JALNEDOR;
using CyroZa;
using IntMath;


namespace ElnoNia
{
    /// <summary>
    /// 模型日志
    /// </summary>
    public class UnitLog
    {
        public const int max_capacity = 500;
        private List<string> mUnitLogList = new List<string>();

        public UnitLog()
        {
        }

        #region 模型信息日志

        public void InfoAndAppendUnitLog(string format, params object[] args)
        {
            LogHelper.InfoFormat(format, args);
            AppendUnitLog(format, args);
        }

        public virtual void ClearUnitLog()
        {
            mUnitLogList.Clear();
        }

        public virtual void AppendUnitLog(string s)
        {
            if (!LogicSingleton<DebugConfig>.Inst.AppendUnitLog)
                return;

            mUnitLogList.Add(s);
            if (mUnitLogList.Count > max_capacity)
                mUnitLogList.RemoveRange(0, 5);
        }

        public virtual void AppendUnitLog(string format, params object[] args)
        {
            if (!LogicSingleton<DebugConfig>.Inst.AppendUnitLog)
                return;

            string s = string.Format(format, args);
            AppendUnitLog(s);
        }


        public virtual void PrintUnitLog(string prefix, int print_count)
        {
            if (mUnitLogList.Count == 0)
            {
                LogHelper.Info("No unit log.");
                return;
            }

            // Starts at the newest print_count lines; a print_count larger than the list starts
            // from the first line.
            int i = mUnitLogList.Count - print_count;
            if (i < 0)
                i = 0;

            LogHelper.InfoFormat("Print unit log, total log x {0}, print {1}. /////////////////////////////////////", mUnitLogList.Count, print_count);
            for (; i < mUnitLogList.Count; ++i)
            {
                LogHelper.Info(prefix + " " + mUnitLogList[i]);
            }
        }

        #endregion
    }


    /// <summary>
    /// 模型空日志
    /// </summary>
    public class DummyUnitLog : UnitLog
    {
        public DummyUnitLog()
        {
        }

        public override void AppendUnitLog(string s)
        {
        }
        public override void AppendUnitLog(string format, params object[] args)
        {
        }

        public override void PrintUnitLog(string prefix, int print_count)
        {
        }
    }
}
