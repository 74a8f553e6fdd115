/*
 * A growable list of tagged values. Each slot keeps a VarType tag and its value boxed as object.
 * Append and Set choose the tag from the compile-time generic type, and the typed setters assign
 * it directly. The typed getters switch on the tag and convert between numeric kinds. They return
 * a zero, empty or false default for indexes past the count and for tags they don't handle. Reset
 * only zeroes the count, so later appends reuse the slots.
 */
using System;
/// <summary>
/// 变量类型.
/// </summary>
public class VarList
{
    private int mCount;

    public int Count
    {
        get { return mCount; }
    }

    /// <summary>
    /// One slot: a tag plus the boxed value.
    /// </summary>
    private struct Var
    {
        public CyroZa.VarType type;
        public object value;
    }

    /// <summary>
    /// Starts with 8 slots; mCapcity tracks the array length.
    /// </summary>
    private Var[] mVars = new Var[8];
    private int mCapcity = 8;

    /// <summary>
    /// Old values stay referenced in the array until a later append overwrites them.
    /// </summary>
    public void Reset()
    {
        mCount = 0;
    }
    
    /// <summary>
    /// 添加一个新的类型.
    /// C#中变量没有std::move 的处理方式. > 用计数器处理可能更好. 减少值的复制.
    /// 当值类型比较多的时候会有性能问题(装箱拆箱问题.=> 使用析构拷贝解决装箱拆箱问题.)
    /// </summary>
    /// <param name="v"></param>
    /// <returns></returns>
    public VarList Append<T>(T v)
    {
        // c#单态化处理
        Type _type = typeof(T);

        // The tag follows the compile-time T, not the runtime value. Append(5) is tagged Int,
        // while Append((short)5) and Append<object>(5) are tagged Null, though the value is still
        // stored.
        CyroZa.VarType type = CyroZa.VarType.Null;
        if (_type == typeof(int))
            type = CyroZa.VarType.Int;
        else if (_type == typeof(bool))
            type = CyroZa.VarType.Bool;
        else if (_type == typeof(long))
            type = CyroZa.VarType.Long;
        else if (_type == typeof(ulong))
            type = CyroZa.VarType.ULong;
        else if (_type == typeof(string))
            type = CyroZa.VarType.Str;
        else if (_type == typeof(IntMath.dfloat))
            type = CyroZa.VarType.Float;
        else if (_type == typeof(double))
            type = CyroZa.VarType.Double;
        else if (_type == typeof(IntMath.DVector3))
            type = CyroZa.VarType.DVector3;
        else
        {
            type = CyroZa.VarType.Null;
        }

        int count = mCount + 1;
        // Grows when the new count would equal the capacity, so the array doubles one append
        // early: with 8 slots, the 8th append grows it to 16 before storing at index 7.
        if (count == mCapcity)
        {
            // 变量不够用的情况下需要重新创建.
            Array.Resize(ref mVars, mCapcity * 2);
            mCapcity += mCapcity;
        }

        mVars[mCount].type = type;
        mVars[mCount].value = v;

        ++mCount;

        // Returns this so appends can be chained.
        return this;
    }


    /// <summary>
    /// Returns Null for an index at or past the count.
    /// </summary>
    public CyroZa.VarType GetType(int index)
    {
        if (index < mCount)
        {
            return mVars[index].type;
        }
        return CyroZa.VarType.Null;
    }
    /// <summary>
    /// Unboxes to exactly T, so a slot holding an int read with Get&lt;long&gt; throws
    /// InvalidCastException. An index at or past the count gives default(T).
    /// </summary>
    public T Get<T>(int index)
    {
        if (index < mCount)
        {
            return (T)mVars[index].value;
        }

        return default(T);
    }
    public void Set<T>(int index, T v)
    {
        // Only replaces an existing slot and ignores an index at or past the count; the tag is
        // chosen the same way as in Append.
        if (index < mCount)
        {
            // c#单态化处理
            Type _type = typeof(T);

            CyroZa.VarType type = CyroZa.VarType.Null;
            if (_type == typeof(int))
                type = CyroZa.VarType.Int;
            else if (_type == typeof(bool))
                type = CyroZa.VarType.Bool;
            else if (_type == typeof(long))
                type = CyroZa.VarType.Long;
            else if (_type == typeof(ulong))
                type = CyroZa.VarType.ULong;
            else if (_type == typeof(string))
                type = CyroZa.VarType.Str;
            else if (_type == typeof(IntMath.dfloat))
                type = CyroZa.VarType.Float;
            else if (_type == typeof(double))
                type = CyroZa.VarType.Double;
            else if (_type == typeof(IntMath.DVector3))
                type = CyroZa.VarType.DVector3;
            else
            {
                type = CyroZa.VarType.Null;
            }

            mVars[index].type = type;
            mVars[index].value = v;
        }
    }
    /// <summary>
    /// Numeric entries go through Convert, and a Float entry through dfloat's own cast, which
    /// truncates. Other tags return 0.
    /// </summary>
    public int AsInt(int index)
    {
        if (index < mCount)
        {
            Var v = mVars[index];
            switch (v.type)
            {
                case CyroZa.VarType.Int:
                case CyroZa.VarType.Long:
                case CyroZa.VarType.ULong:
                case CyroZa.VarType.Double:
                    {
                        // Convert rounds a Double to the nearest integer with halves going to
                        // even, so 2.5 gives 2 and 3.7 gives 4. It throws OverflowException
                        // outside int range, as for a Long of 3000000000.
                        return Convert.ToInt32(v.value);
                    }
                case CyroZa.VarType.Float:
                    {
                        return (int)(IntMath.dfloat)v.value;
                    }
                default:
                    {
                        // 非安全的转换,因为脚本中不含有强类型的语言.
                        break;
                    }
            }
        }

        return 0;
    }
    public void SetInt(int index, int value)
    {
        // Like every typed setter, this writes only an existing slot and retags it, whatever it
        // held before.
        if (index < mCount)
        {
            mVars[index].type = CyroZa.VarType.Int;
            mVars[index].value = value;
        }
    }

    /// <summary>
    /// Numeric entries go through Convert; a Float entry goes through dfloat's own cast.
    /// </summary>
    public long AsLong(int index)
    {
        if (index < mCount)
        {
            Var v = mVars[index];
            switch (v.type)
            {
                case CyroZa.VarType.Int:
                case CyroZa.VarType.Long:
                case CyroZa.VarType.ULong:
                case CyroZa.VarType.Double:
                    {
                        // A ULong above long.MaxValue throws OverflowException, and a Double is
                        // rounded as in AsInt.
                        return Convert.ToInt64(v.value);
                    }
                case CyroZa.VarType.Float:
                    {
                        return (long)(IntMath.dfloat)v.value;
                    }
                default:
                    {
                        // 非安全的转换,因为脚本中不含有强类型的语言.
                        break;
                    }
            }
        }

        return 0;
    }
    public void SetLong(int index, long value)
    {
        if (index < mCount)
        {
            mVars[index].type = CyroZa.VarType.Long;
            mVars[index].value = value;
        }
    }

    public string AsString(int index)
    {
        if (index < mCount)
        {
            Var v = mVars[index];
            switch (v.type)
            {
                // Str returns the stored reference, and numeric tags use the value's ToString.
                // Bool and other tags give an empty string, so after SetBool(i, true) this returns
                // "".
                case CyroZa.VarType.Str:
                    {
                        return (string)v.value;
                    }
                case CyroZa.VarType.Int:
                case CyroZa.VarType.Long:
                case CyroZa.VarType.ULong:
                case CyroZa.VarType.Float:
                case CyroZa.VarType.Double:
                    {
                        // A Double is formatted with the current culture.
                        return v.value.ToString(); // 转换为漂亮字符.
                    }
                default:
                    {
                        // 非安全的转换,因为脚本中不含有强类型的语言. 
                        break;
                    }
            }
        }

        return "";
    }
    public void SetString(int index, string value)
    {
        if (index < mCount)
        {
            mVars[index].type = CyroZa.VarType.Str;
            mVars[index].value = value;
        }
    }

    /// <summary>
    /// Integer entries go through Convert; a Double entry goes through float, so it keeps only
    /// float precision.
    /// </summary>
    public IntMath.dfloat AsFloat(int index)
    {
        if (index < mCount)
        {
            Var v = mVars[index];
            switch (v.type)
            {
                case CyroZa.VarType.Int:
                case CyroZa.VarType.Long:
                case CyroZa.VarType.ULong:
                    {
                        // Integers pass through long first, so a ULong above long.MaxValue throws
                        // OverflowException.
                        return (IntMath.dfloat)Convert.ToInt64(v.value);
                    }
                case CyroZa.VarType.Double:
                    {
                        return (IntMath.dfloat)(float)(double)v.value;
                    }
                case CyroZa.VarType.Float:
                    {
                        return (IntMath.dfloat)v.value;
                    }
                default:
                    {
                        // 非安全的转换,因为脚本中不含有强类型的语言. 
                        break;
                    }
            }
        }
        // Bool, Str and other tags give 0.
        return (IntMath.dfloat)0;
    }
    public void SetFloat(int index, IntMath.dfloat value)
    {
        if (index < mCount)
        {
            mVars[index].type = CyroZa.VarType.Float;
            mVars[index].value = value;
        }
    }

    /// <summary>
    /// Numeric entries go through Convert; a Float entry goes through dfloat's own cast.
    /// </summary>
    public double AsDouble(int index)
    {
        if (index < mCount)
        {
            Var v = mVars[index];
            switch (v.type)
            {
                case CyroZa.VarType.Int:
                case CyroZa.VarType.Long:
                case CyroZa.VarType.ULong:
                case CyroZa.VarType.Double:
                    {
                        // Long and ULong values beyond 2^53 can lose precision in double.
                        return Convert.ToDouble(v.value);
                    }
                case CyroZa.VarType.Float:
                    {
                        return (double)(IntMath.dfloat)v.value;
                    }
                default:
                    {
                        // 非安全的转换,因为脚本中不含有强类型的语言. 
                        break;
                    }
            }
        }
        return 0.0;
    }
    public void SetDouble(int index, double value)
    {
        if (index < mCount)
        {
            mVars[index].type = CyroZa.VarType.Double;
            mVars[index].value = value;
        }
    }

    /// <summary>
    /// Numeric tags go through AsDouble and test for nonzero.
    /// </summary>
    public bool AsBool(int index)
    {
        if (index < mCount)
        {
            Var v = mVars[index];
            switch (v.type)
            {
                case CyroZa.VarType.Int:
                case CyroZa.VarType.Long:
                case CyroZa.VarType.ULong:
                case CyroZa.VarType.Float:
                case CyroZa.VarType.Double:
                    {
                        // Int 0 gives false and Double 0.1 gives true; a Str tag falls to the
                        // default and gives false, even for "true".
                        return AsDouble(index) != 0;
                    }
                case CyroZa.VarType.Bool:
                    {
                        return (bool)v.value;
                    }
                default:
                    {
                        // 非安全的转换,因为脚本中不含有强类型的语言. 
                        break;
                    }
            }
        }
        return false;
    }
    public void SetBool(int index, bool value)
    {
        if (index < mCount)
        {
            mVars[index].type = CyroZa.VarType.Bool;
            mVars[index].value = value;
        }

    }
}
