/*
 * Holds the spread bit flags and the short type codes for variable types, with two dictionaries
 * that convert between codes and VarType values. The dictionaries are static but are filled only
 * on the first call to Inst, so the conversions must be reached through Inst(). An unknown code or
 * type falls back to Null.
 */
using System.Collections.Generic;
using System;

namespace CyroZa
{
    public class VarDefine
    {
        /// <summary>
        /// Single-bit values that combine by OR; SpreadToAllClient is 1 | 2, and SpreadFull sets
        /// every bit.
        /// </summary>
        public const byte SpreadToMyClient = 1;
        public const byte SpreadToOtherClient = 2;
        public const byte SpreadToDB = 4;
        public const byte SpreadNow = 16;

        public const byte SpreadToAllClient = 3;
        public const byte SpreadFull = 0xff;

        private static VarDefine m_Inst = null;
        public static VarDefine Inst() {
            // The first call builds the instance and fills both maps; the null check keeps a
            // second fill from throwing on duplicate keys.
            if (m_Inst == null)
            {
                m_Inst = new VarDefine();
                m_DicStrToType.Add(VarTypeStr_Null, VarType.Null);
                m_DicStrToType.Add(VarTypeStr_Bool, VarType.Bool);
                m_DicStrToType.Add(VarTypeStr_Int, VarType.Int);
                m_DicStrToType.Add(VarTypeStr_UInt, VarType.UInt);
                m_DicStrToType.Add(VarTypeStr_Long, VarType.Long);
                m_DicStrToType.Add(VarTypeStr_ULong, VarType.ULong);
                m_DicStrToType.Add(VarTypeStr_Float, VarType.Float);
                m_DicStrToType.Add(VarTypeStr_Double, VarType.Double);
                m_DicStrToType.Add(VarTypeStr_Str, VarType.Str);
                m_DicStrToType.Add(VarTypeStr_Vector3, VarType.Vector3);

                m_DicTypeToStr.Add(VarType.Null, VarTypeStr_Null);
                m_DicTypeToStr.Add(VarType.Bool, VarTypeStr_Bool);
                m_DicTypeToStr.Add(VarType.Int, VarTypeStr_Int);
                m_DicTypeToStr.Add(VarType.UInt, VarTypeStr_UInt);
                m_DicTypeToStr.Add(VarType.Long, VarTypeStr_Long);
                m_DicTypeToStr.Add(VarType.ULong, VarTypeStr_ULong);
                m_DicTypeToStr.Add(VarType.Float, VarTypeStr_Float);
                m_DicTypeToStr.Add(VarType.Double, VarTypeStr_Double);
                m_DicTypeToStr.Add(VarType.Str, VarTypeStr_Str);
                m_DicTypeToStr.Add(VarType.Vector3, VarTypeStr_Vector3);
            }

            return m_Inst;
        }

        /// <summary>
        /// Inverse maps of each other, built from the same ten code/type pairs.
        /// </summary>
        static Dictionary<string, VarType> m_DicStrToType = new Dictionary<string,VarType>();
        static Dictionary<VarType, string> m_DicTypeToStr = new Dictionary<VarType,string>();

        public const string VarTypeStr_Null = "null";
        public const string VarTypeStr_Bool = "b";
        public const string VarTypeStr_Int = "i";
        public const string VarTypeStr_UInt = "u";
        public const string VarTypeStr_Long = "ll";
        public const string VarTypeStr_ULong = "ull";
        public const string VarTypeStr_Float = "f";
        public const string VarTypeStr_Double = "d";
        public const string VarTypeStr_Str = "s";
        public const string VarTypeStr_Vector3 = "v3";

        /// <summary>
        /// Unknown codes map to VarType.Null, so "x" gives Null just as "null" does.
        /// </summary>
        public VarType StringToVarType(string s)
        {
            if (m_DicStrToType.ContainsKey(s)) return m_DicStrToType[s];
            return VarType.Null;
        }
        /// <summary>
        /// A type with no entry prints as "null".
        /// </summary>
        public string VarTypeToString(VarType t)
        {
            if (m_DicTypeToStr.ContainsKey(t)) return m_DicTypeToStr[t];
            return VarTypeStr_Null;
        }

    }

}
