/*
 * Parses config attribute text and returns a fallback instead of throwing on null, empty,
 * non-numeric or overflowing input.
 */
using System;
using IntMath;

namespace ElnoNia
{
    public class CfgUtil
    {
        public static int ParseInt(string v, int def_value = 0)
        {
            try
            {
                return int.Parse(v);
            }
            catch (System.Exception ec)
            {
                return def_value;
            }
        }

        /// <summary>
        /// Any integer other than 0 is true; text such as "true" is not an integer and gives
        /// def_value.
        /// </summary>
        public static bool ParseBOOL(string v, bool def_value = false)
        {
            try
            {
                return int.Parse(v) != 0;
            }
            catch (System.Exception ec)
            {
                return def_value;
            }
        }

        public static dfloat ParseFloat(string v)
        {
            try
            {
                return dfloat.Parse(v);
            }
            catch (System.Exception ec)
            {
                return dfloat.zero;
            }
        }
    }
}
