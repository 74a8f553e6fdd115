/*
 * Static helpers that turn config strings into vectors, arrays, numbers and keyed counts.
 * ParseVector3, FormatIntDot and ParseInts use Parse and throw on a malformed number. IntParse,
 * ByteParse, FloatParse and TryParseVector3 fall back to a default value or return false instead.
 * FormatKeyNumber sums its values through IntParse. StringBuilder concatenates its arguments
 * through one shared static builder.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using System.Text;

public class TemplateUtilTools
{
    
    /// <summary>
    /// 转化Vector3
    /// </summary>
    public static Vector3 ParseVector3(string str)
    {
        if (string.IsNullOrEmpty(str))
            return Vector3.zero;
        // "1,2,3" gives (1,2,3). Any other count of parts gives Vector3.zero, while a bad number
        // makes float.Parse throw.
        string[] strs = str.Split(',');
        if (strs == null || strs.Length != 3)
        {
            return Vector3.zero;
        }
        Vector3 vect = Vector3.zero;
        vect.x = float.Parse(strs[0]);
        vect.y = float.Parse(strs[1]);
        vect.z = float.Parse(strs[2]);
        return vect;
    }

    /// <summary>
    /// 转化Vector3
    /// </summary>
    public static bool TryParseVector3(string str, out Vector3 vector)
    {
        vector = Vector3.zero;
        if (str == null)
            return false;
        // An empty string splits into one part and so returns false.
        string[] strs = str.Split(',');
        if (strs == null || strs.Length != 3)
        {
            return false;
        }
        float x, y, z;
        if (!float.TryParse(strs[0], out x) || !float.TryParse(strs[1], out y) || !float.TryParse(strs[2], out z))
            return false;
        vector.x = x;
        vector.y = y;
        vector.z = z;
        return true;
    }

    /// <summary>
    /// 以逗号分割字符串
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    public static string[] FormatStringDot(string value)
    {
        if(!string.IsNullOrEmpty(value))
            return value.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
        // Empty input gives a one-element array holding an empty string, not an empty array.
        return new string[]{string.Empty};
    }

     
    /// <summary>
    /// 以逗号分割字符串
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    public static int[] FormatIntDot(string value)
    {
        if (!string.IsNullOrEmpty(value))
        {
            // Empty parts are dropped, so "1,,2" gives {1, 2}. A non-numeric part makes int.Parse
            // throw.
            var s=value.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            if (s != null)
            {
                int[] items = new int[s.Length];
                for(int i =0; i < s.Length; i++)
                {
                    items[i] = int.Parse(s[i]);
                }
                return items;
            }
        }
        // Empty input gives {0}, not an empty array.
        return new int[1];
    }

    private static StringBuilder mstrbuilder = new StringBuilder();
    /// <summary>
    /// 根据输入的字符串构建一个新的字符串
    /// </summary>
    /// <param name="args"></param>
    /// <returns></returns>
    public static string StringBuilder(params object[] args)
    {
        // The builder is shared by all calls and cleared at the start of each one. ToString copies
        // the result out before the next call reuses it.
        mstrbuilder.Remove(0, mstrbuilder.Length);
        if (null != args)
        {
            for (int i = 0, arglen = args.Length; i < arglen; ++i)
            {
                mstrbuilder.Append(args[i]);
            }
        }
        return mstrbuilder.ToString();
    }

    public static int[,] ParseInts(string str)
    {
        int[,] Ints = null;
        if (!(string.IsNullOrEmpty(str)))
        {
            // "1,2,3,4" gives the rows {1,2} and {3,4}. An odd count of parts, or empty input,
            // gives null.
            string[] strs = str.Split(',');
            if (strs.Length % 2 == 0)
            {
                int len = strs.Length / 2;
                Ints = new int[len, 2];
                for (int i = 0; i < len; ++i)
                {
                    Ints[i, 0] = int.Parse(strs[2 * i]);
                    Ints[i, 1] = int.Parse(strs[2 * i + 1]);
                }
            }
        }
        return Ints;
    }

    public static int[,] ParseInts(short[] arr)
    {
        int[,] ints = null;
        // Pairs up values the same way as the string overload. An odd length gives null.
        if (arr.Length % 2 == 0)
        {
            int len = arr.Length / 2;
            ints = new int[len, 2];
            for (int i = 0; i < len; ++i)
            {
                ints[i, 0] = arr[2 * i];
                ints[i, 1] = arr[2 * i + 1];
            }
        }
        return ints;
    }

    public static int IntParse(string value, int defaultValue = 0)
    {
        if (string.IsNullOrEmpty(value))
        {
            return defaultValue;
        }
        // Surrounding whitespace is removed first, so " 7 " parses as 7. Any text that still fails
        // returns defaultValue.
        value = value.Trim();
        int outValue;
        if (int.TryParse(value, out outValue))
        {
            return outValue;
        }
        return defaultValue;
    }

    public static byte ByteParse(string value, byte defaultValue = 0)
    {
        if (string.IsNullOrEmpty(value))
        {
            return defaultValue;
        }
        value = value.Trim();
        byte outValue;
        if (byte.TryParse(value, out outValue))
        {
            return outValue;
        }
        return defaultValue;
    }

    public static float FloatParse(string value, float defaultValue = 0)
    {
        if (string.IsNullOrEmpty(value))
        {
            return defaultValue;
        }
        value = value.Trim();
        float outValue;
        if (float.TryParse(value, out outValue))
        {
            return outValue;
        }
        return defaultValue;
    }

    public static Dictionary<string, int> FormatKeyNumberDot3(string value)
    {
        if (string.IsNullOrEmpty(value))
        {
            return new Dictionary<string, int>();
        }
        // "a:1;b:2;a:3" gives a=4 and b=2.
        return FormatKeyNumber(value, new char[] { ';' }, new char[] { ':' });
    }

    public static Dictionary<string, int> FormatKeyNumber(string value, char[] first, char[] second)
    {
        Dictionary<string, int> dic = new Dictionary<string, int>();
        string[] values = value.Split(first, StringSplitOptions.RemoveEmptyEntries);
        string strFirstValue = string.Empty;
        for (int j = 0; j < values.Length; j++)
        {
            strFirstValue = values[j];
            string[] values2 = strFirstValue.Split(second, StringSplitOptions.RemoveEmptyEntries);
            // Pairs with no value are skipped, and parts after the second one are ignored. A value
            // that is not an integer counts as 0 through IntParse.
            if (values2.Length >= 2)
            {
                // A repeated key adds its value to the earlier total instead of replacing it.
                if (dic.ContainsKey(values2[0]))
                {
                    string key = values2[0];
                    int oldValue = dic[key];
                    int newValue = IntParse(values2[1]);
                    dic[key] = oldValue + newValue;
                }
                else
                {
                    dic.Add(values2[0], IntParse(values2[1]));
                }
            }
        }
        return dic;
    }

}
