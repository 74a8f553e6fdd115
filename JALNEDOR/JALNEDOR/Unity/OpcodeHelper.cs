/*
 * Decides which opcodes get their messages debug-logged: any opcode above 1000, plus those in
 * needDebugLogMessageSet, which currently holds only 1.
 */
using System.Collections.Generic;
using System.Linq;

namespace JALNEDOR.Unity
{
	public static class OpcodeHelper
	{
        private static readonly HashSet<ushort> needDebugLogMessageSet = new HashSet<ushort>()
        {
            1,
        };

        public static bool IsNeedDebugLogMessage(ushort opcode)
        {
            if (opcode > 1000)
            {
                return true;
            }

            if (OpcodeHelper.needDebugLogMessageSet.Contains(opcode))
            {
                return true;
            }
            return false;
        }
	}
}
