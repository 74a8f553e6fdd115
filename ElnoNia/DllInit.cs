/*
 * Static helper whose Init only returns the constant string "ElnoNia".
 */
using System;

namespace ElnoNia
{
    public static class DllInit
    {
        public static String Init()
        {
            return "ElnoNia";
        }
    }
}
