/*
 * A tagged value that pairs a VarType with a boxed object: a bool, one of the integer types, a
 * dfloat, a double, a string or a DVector3, or Null with no value. It can be built from a typed
 * value, from a type and a text parsed by InitEx, or from 'type:value' text through
 * LoadFromString. WriteToStream puts it on an XStream as a type byte followed by the payload, and
 * ReadFromStream reads them back in that order. dfloat values travel as their RawValue longs and
 * are rebuilt with new dfloat(v, false). The typed getters and setters log an error when the
 * requested type differs from m_Type, yet still cast or assign.
 */
using System;

using IntMath;

namespace CyroZa
{
    public class XVar
    {
        /// <summary>
        /// The casts to object keep the null tests from calling this operator again recursively.
        /// </summary>
        public static bool operator ==(XVar a, XVar b)
        {
            if ((object)a == null)
            {
                return (object)b == null;
            }
            else if ((object)b == null)
            {
                // a is known to be non-null here, so this branch yields false.
                return (object)a == null;
            }
            else if (a.m_Type != b.m_Type)
            {
                return false;
            }
            else if (a.m_Type == VarType.DVector3)
            {
                // DVector3 values are compared with DVector3's own == rather than object.Equals on
                // the boxes.
                DVector3 va = (DVector3)a.m_Value;
                DVector3 vb = (DVector3)b.m_Value;

                return va == vb;
            }
            else
            {
                // Equal types are required first, so Int 1 and Long 1 are never equal. For Null,
                // both values are null and compare equal.
                return object.Equals(a.m_Value, b.m_Value);
            }
        }

        public static bool operator !=(XVar a, XVar b)
        {
            return !(a == b);
        }

        #region valid check

        /// <summary>
        /// The runtime type must match exactly, so an Int holding a long, or a Float holding a
        /// double, fails. A null value throws at GetType, and Null or any unlisted type gives
        /// false.
        /// </summary>
        public static bool CheckVarType(VarType type, object value)
        {
            switch (type)
            {
                case VarType.Bool:
                    {
                        return typeof(bool) == value.GetType();
                    }
                case VarType.Int:
                    {
                        return typeof(Int32) == value.GetType();
                    }
                case VarType.UInt:
                    {
                        return typeof(UInt32) == value.GetType();
                    }
                case VarType.Long:
                    {
                        return typeof(Int64) == value.GetType();
                    }
                case VarType.ULong:
                    {
                        return typeof(UInt64) == value.GetType();
                    }
                case VarType.Float:
                    {
                        return typeof(dfloat) == value.GetType();
                    }
                case VarType.Double:
                    {
                        return typeof(Double) == value.GetType();
                    }
                case VarType.Str:
                    {
                        return typeof(string) == value.GetType();
                    }
                case VarType.DVector3:
                    {
                        return typeof(DVector3) == value.GetType();
                    }
                default:
                    return false;
            }
        }

        #endregion

        private VarType m_Type;

        private object m_Value = null;

        /// <summary>
        /// On a mismatch only an error is logged: m_Type keeps the enum's default value and m_Value
        /// stays null. A null value throws inside CheckVarType before anything is logged.
        /// </summary>
        public XVar(VarType type, object value)
        {
            if (CheckVarType(type, value))
            {
                m_Type = type;
                m_Value = value;
            }
            else
            {
                LogHelper.ErrorFormat("Exp3830294 Invalid value, type {0}, vt {1}.", new object[] { type, value.GetType() });
            }
        }

        #region 字符串表示的变量

        /// <summary>
        /// The type name is mapped through VarDefine, and value is then parsed exactly as in the
        /// VarType overload.
        /// </summary>
        public XVar(string type_str, string value)
        {
            VarType type = VarDefine.Inst().StringToVarType(type_str);
            InitEx(type, value);
        }

        public XVar(VarType type, string value)
        {
            InitEx(type, value);
        }

        /// <summary>
        /// Copies the reference in m_Value. A Null source, or one whose construction failed, gives
        /// a new Null XVar.
        /// </summary>
        public XVar Clone()
        {
            if (m_Type == VarType.Null)
                return new XVar();
            return new XVar(Type, m_Value);
        }

        private void InitEx(VarType type, string value)
        {
            // m_Type is set before any parsing, so a Parse exception escapes with the new type
            // recorded and m_Value null. The constructors pass that exception on, while
            // LoadFromString catches it.
            m_Value = null;
            m_Type = type;
            switch (m_Type)
            {
                case VarType.Bool:
                    // An empty or null text gives the type's zero value in every case below.
                    // bool.Parse accepts True or False in any letter case; any other text throws.
                    if (string.IsNullOrEmpty(value)) m_Value = false;
                    else m_Value = bool.Parse(value);
                    break;
                case VarType.Int:
                    if (string.IsNullOrEmpty(value)) m_Value = 0;
                    else m_Value = Int32.Parse(value);
                    break;
                case VarType.UInt:
                    if (string.IsNullOrEmpty(value)) m_Value = 0u;
                    else m_Value = UInt32.Parse(value);
                    break;
                case VarType.Long:
                    if (string.IsNullOrEmpty(value)) m_Value = 0L;
                    else m_Value = Int64.Parse(value);
                    break;
                case VarType.ULong:
                    if (string.IsNullOrEmpty(value)) m_Value = 0UL;
                    else m_Value = UInt64.Parse(value);
                    break;
                case VarType.Float:
                    if (string.IsNullOrEmpty(value)) m_Value = dfloat.zero;
                    else m_Value = dfloat.Parse(value);
                    break;
                case VarType.Double:
                    if (string.IsNullOrEmpty(value)) m_Value = 0.0;
                    else m_Value = Double.Parse(value);
                    break;
                case VarType.Str:
                    if (string.IsNullOrEmpty(value)) m_Value = "";
                    else m_Value = value;
                    break;
                case VarType.DVector3:
                    if (string.IsNullOrEmpty(value)) m_Value = new DVector3((dfloat)0, (dfloat)0, (dfloat)0);
                    else
                    {
                        // The text must be three comma-separated parts, so '1,2,3' gives the
                        // vector (1, 2, 3). Any other number of parts, such as '1,2', gives the
                        // zero vector, while a part that dfloat.Parse rejects makes that exception
                        // escape.
                        string[] split_data = value.Split(new char[] { ',' });
                        if (split_data.Length == 3)
                            m_Value = new DVector3(dfloat.Parse(split_data[0]), dfloat.Parse(split_data[1]), dfloat.Parse(split_data[2]));
                        else m_Value = new DVector3((dfloat)0, (dfloat)0, (dfloat)0);
                    }
                    break;
                default:
                    JALNEDOR.Singleton<LogHelper>.Inst.Log.ErrorFormat("Exp3938350 Invalid type {0}", new object[] { type });
                    // Every other type, including Null, is logged and given a plain object.
                    // m_Value is therefore non-null but unboxes as none of the typed getters.
                    m_Value = new System.Object();
                    break;
            }
        }

        #endregion

        /// <summary>
        /// Null type with a null value, so ToString gives ???.
        /// </summary>
        public XVar()
        {
            m_Type = VarType.Null;
        }

        public XVar(bool v)
        {
            m_Type = VarType.Bool;
            m_Value = v;
        }

        public XVar(Int32 v)
        {
            m_Type = VarType.Int;
            m_Value = v;
        }

        public XVar(UInt32 v)
        {
            m_Type = VarType.UInt;
            m_Value = v;
        }

        public XVar(Int64 v)
        {
            m_Type = VarType.Long;
            m_Value = v;
        }

        public XVar(UInt64 v)
        {
            m_Type = VarType.ULong;
            m_Value = v;
        }

        public XVar(dfloat v)
        {
            m_Type = VarType.Float;
            m_Value = v;
        }

        public XVar(Double v)
        {
            m_Type = VarType.Double;
            m_Value = v;
        }

        public XVar(string v)
        {
            m_Type = VarType.Str;
            m_Value = v;
        }

        public XVar(dfloat a, dfloat b, dfloat c)
        {
            m_Type = VarType.DVector3;
            m_Value = new DVector3(a, b, c);
        }

        public VarType Type
        {
            get
            {
                return m_Type;
            }
        }

        /// <summary>
        /// A null value, as in a Null XVar, prints as ???.
        /// </summary>
        public override string ToString()
        {
            if (null == m_Value)
                return "???";
            return m_Value.ToString();
        }

        /// <summary>
        /// 类型名字:值。用于保存到文件，考虑性能，使用简单字符串，不要xml。
        /// </summary>
        /// <returns></returns>
        public string SaveToString()
        {
            // The text is VarDefine's name for the type, a colon, and then ToString of the value,
            // so an Int holding 5 ends in :5.
            string strType = VarDefine.Inst().VarTypeToString(m_Type);
            return strType + ":" + ToString();
        }

        /// <summary>
        /// 类型名字:值。用于保存到文件，考虑性能，使用简单字符串，不要xml。
        /// </summary>
        /// <returns>0成功，非0失败。</returns>
        public int LoadFromString(string s)
        {
            // The text is split at the first colon, so the value may itself contain colons:
            // 'T:a:b' gives type T and value a:b. A missing colon (-1), or one at position 0 that
            // leaves an empty type name, returns 90280 without changing this object.
            int index = s.IndexOf(':');
            if (index < 1)
                return 90280;
            try
            {
                string strType = s.Substring(0, index);
                string value = s.Substring(index + 1, s.Length - (index + 1));
                VarType type = VarDefine.Inst().StringToVarType(strType);
                // A parse failure inside InitEx is caught below and returns 90282, by which point
                // m_Type has already been replaced.
                InitEx(type, value);
            }
            catch (Exception exp)
            {
                CyroZa.LogHelper.Error("Exp3899022 exp " + exp.ToString());
                return 90282;
            }
            return 0;
        }

        #region 保存

        public void WriteToStream(XStream s)
        {
            // The type byte goes first so ReadFromStream knows what follows. The payload is 1 byte
            // for Bool, 4 for Int and UInt, 8 for Long, ULong, Float and Double, 2 plus the UTF-8
            // bytes for Str, and 24 for DVector3. A Null XVar writes only the type byte and then
            // logs from the default branch.
            s.WriteByte((byte)m_Type);
            switch (m_Type)
            {
                case VarType.Bool:
                    s.Write((bool)m_Value);
                    break;
                case VarType.Int:
                    s.Write((Int32)m_Value);
                    break;
                case VarType.UInt:
                    s.Write((UInt32)m_Value);
                    break;
                case VarType.Long:
                    s.Write((Int64)m_Value);
                    break;
                case VarType.ULong:
                    s.Write((UInt64)m_Value);
                    break;
                case VarType.Float:
                    {
                        // Writes the dfloat's raw long rather than a converted floating value.
                        long v = ((dfloat)m_Value).RawValue;
                        s.Write(v);
                    }
                    break;

                case VarType.Double:
                    s.Write((Double)m_Value);
                    break;

                case VarType.Str:
                    // Goes through XStream's length-prefixed UTF-8 form, which caps the string at
                    // 60000 bytes.
                    s.Write((System.String)m_Value);
                    break;

                case VarType.DVector3:
                    {
                        DVector3 v = (DVector3)m_Value;
                        s.Write(v.x.RawValue);
                        s.Write(v.y.RawValue);
                        s.Write(v.z.RawValue);
                    }
                    break;

                default:
                    JALNEDOR.Singleton<LogHelper>.Inst.Log.ErrorFormat("Exp3302350 Invalid type {0}", new object[] { m_Type });
                    break;
            }
        }

        /// <summary>
        /// Expects the layout that WriteToStream produces, and overwrites m_Type before reading the
        /// payload.
        /// </summary>
        public bool ReadFromStream(XStream s)
        {
            byte vtByte = 0;
            if (!s.Read(ref vtByte))
                return false;
            // The byte is cast with no range check. An unknown byte reaches the default branch,
            // which logs and returns true with m_Value left as it was.
            m_Type = (VarType)vtByte;
            bool retCode = true;
            switch (m_Type)
            {
                case VarType.Bool:
                    {
                        bool v = false;
                        retCode = s.Read(ref v);
                        // m_Value is assigned even when the read fails, so a false return can
                        // still leave a default such as false stored.
                        m_Value = v;
                    }
                    break;
                case VarType.Int:
                    {
                        Int32 v = 0;
                        retCode = s.Read(ref v);
                        m_Value = v;
                    }
                    break;
                case VarType.UInt:
                    {
                        UInt32 v = 0;
                        retCode = s.Read(ref v);
                        m_Value = v;
                    }
                    break;
                case VarType.Long:
                    {
                        Int64 v = 0;
                        retCode = s.Read(ref v);
                        m_Value = v;
                    }
                    break;
                case VarType.ULong:
                    {
                        UInt64 v = 0;
                        retCode = s.Read(ref v);
                        m_Value = v;
                    }
                    break;
                case VarType.Float:
                    {
                        Int64 v = 0;
                        retCode = s.Read(ref v);
                        // Rebuilds the dfloat from the raw long that WriteToStream wrote.
                        m_Value = new dfloat(v, false);
                    }
                    break;

                case VarType.Double:
                    {
                        double v = 0;
                        retCode = s.Read(ref v);
                        m_Value = v;
                    }
                    break;

                case VarType.Str:
                    {
                        string v = "";
                        retCode = s.Read(ref v);
                        m_Value = v;
                    }
                    break;

                case VarType.DVector3:
                    {
                        Int64 v1 = 0;
                        Int64 v2 = 0;
                        Int64 v3 = 0;
                        // The three components are read in x, y, z order, matching WriteToStream.
                        retCode = s.Read(ref v1);
                        retCode = s.Read(ref v2);
                        retCode = s.Read(ref v3);
                        m_Value = new DVector3(new dfloat(v1, false), new dfloat(v2, false), new dfloat(v3, false));
                    }
                    break;

                default:
                    JALNEDOR.Singleton<LogHelper>.Inst.Log.ErrorFormat("Exp347350 Invalid type {0}", new object[] { m_Type });
                    break;
            }
            return retCode;
        }

        #endregion

        #region 基本类型获取

        /// <summary>
        /// A type mismatch is only logged. The unboxing that follows throws InvalidCastException if
        /// the box holds another type, and NullReferenceException if the value is null; each getter
        /// below behaves the same.
        /// </summary>
        public bool GetBool()
        {
            if (VarType.Bool != m_Type)
                JALNEDOR.Singleton<LogHelper>.Inst.Log.ErrorFormat("Type is not Bool! It's {0}'.", new object[] { m_Type.ToString() });
            return (bool)m_Value;
        }

        /// <summary>
        /// Each setter logs a mismatch but still stores v and leaves m_Type as it was.
        /// </summary>
        public void SetBool(bool v)
        {
            if (VarType.Bool != m_Type)
                JALNEDOR.Singleton<LogHelper>.Inst.Log.ErrorFormat("Type is not Bool! It's {0}'.", new object[] { m_Type.ToString() });
            m_Value = v;
        }

        public Int32 GetInt()
        {
            if (VarType.Int != m_Type)
                JALNEDOR.Singleton<LogHelper>.Inst.Log.ErrorFormat("Type is not Int! It's {0}'.", new object[] { m_Type.ToString() });
            return (Int32)m_Value;
        }

        public void SetInt(Int32 v)
        {
            if (VarType.Int != m_Type)
                JALNEDOR.Singleton<LogHelper>.Inst.Log.ErrorFormat("Type is not Int! It's {0}'.", new object[] { m_Type.ToString() });
            m_Value = v;
        }

        public UInt32 GetUInt()
        {
            if (VarType.UInt != m_Type)
                JALNEDOR.Singleton<LogHelper>.Inst.Log.ErrorFormat("Type is not UInt! It's {0}'.", new object[] { m_Type.ToString() });
            return (UInt32)m_Value;
        }

        public void SetUInt(UInt32 v)
        {
            if (VarType.UInt != m_Type)
                JALNEDOR.Singleton<LogHelper>.Inst.Log.ErrorFormat("Type is not UInt! It's {0}'.", new object[] { m_Type.ToString() });
            m_Value = v;
        }

        public Int64 GetLong()
        {
            if (VarType.Long != m_Type)
                JALNEDOR.Singleton<LogHelper>.Inst.Log.ErrorFormat("Type is not Long! It's {0}'.", new object[] { m_Type.ToString() });
            return (Int64)m_Value;
        }

        public void SetLong(Int64 v)
        {
            if (VarType.Long != m_Type)
                JALNEDOR.Singleton<LogHelper>.Inst.Log.ErrorFormat("Type is not Long! It's {0}'.", new object[] { m_Type.ToString() });
            m_Value = v;
        }

        public UInt64 GetULong()
        {
            if (VarType.ULong != m_Type)
                JALNEDOR.Singleton<LogHelper>.Inst.Log.ErrorFormat("Type is not ULong! It's {0}'.", new object[] { m_Type.ToString() });
            return (UInt64)m_Value;
        }

        public void SetULong(UInt64 v)
        {
            if (VarType.ULong != m_Type)
                JALNEDOR.Singleton<LogHelper>.Inst.Log.ErrorFormat("Type is not ULong! It's {0}'.", new object[] { m_Type.ToString() });
            m_Value = v;
        }

        public dfloat GetFloat()
        {
            if (VarType.Float != m_Type)
                JALNEDOR.Singleton<LogHelper>.Inst.Log.ErrorFormat("Type is not Float! It's {0}'.", new object[] { m_Type.ToString() });
            return (dfloat)m_Value;
        }

        public void SetFloat(dfloat v)
        {
            if (VarType.Float != m_Type)
                JALNEDOR.Singleton<LogHelper>.Inst.Log.ErrorFormat("Type is not Float! It's {0}'.", new object[] { m_Type.ToString() });
            m_Value = v;
        }

        public Double GetDouble()
        {
            if (VarType.Double != m_Type)
                JALNEDOR.Singleton<LogHelper>.Inst.Log.ErrorFormat("Type is not Double ! It's {0}'.", new object[] { m_Type.ToString() });
            return (Double)m_Value;
        }

        public void SetDouble(Double v)
        {
            if (VarType.Double != m_Type)
                JALNEDOR.Singleton<LogHelper>.Inst.Log.ErrorFormat("Type is not Double ! It's {0}'.", new object[] { m_Type.ToString() });
            m_Value = v;
        }

        public String GetStr()
        {
            if (VarType.Str != m_Type)
                JALNEDOR.Singleton<LogHelper>.Inst.Log.ErrorFormat("Type is not Str! It's {0}'.", new object[] { m_Type.ToString() });
            // Uses ToString instead of a cast. On a mismatch it returns the text of whatever is
            // stored, and it throws if the value is null.
            return m_Value.ToString();
        }

        public void SetStr(String v)
        {
            if (VarType.Str != m_Type)
                JALNEDOR.Singleton<LogHelper>.Inst.Log.ErrorFormat("Type is not Str! It's {0}'.", new object[] { m_Type.ToString() });
            m_Value = v;
        }

        public DVector3 GetVector3()
        {
            if (VarType.DVector3 != m_Type)
                JALNEDOR.Singleton<LogHelper>.Inst.Log.ErrorFormat("Type is not vector3! It's {0}'.", new object[] { m_Type.ToString() });
            return (DVector3)m_Value;
        }

        public void SetVector3(DVector3 v)
        {
            if (VarType.DVector3 != m_Type)
                JALNEDOR.Singleton<LogHelper>.Inst.Log.ErrorFormat("Type is not vector3! It's {0}'.", new object[] { m_Type.ToString() });
            m_Value = v;
        }

        #endregion
    }
}
