/*
 * Converts values to and from comma-separated text: flat objects (via reflection on their fields),
 * Unity vectors, arrays, numbers, hex strings and "ip:port" strings, and computes MD5 hex digests.
 * Objects are written as alternating name,value pairs, and arrays of objects join those records
 * with ';', which StringToObject and StringToObjects split again. The Parse helpers catch
 * exceptions and return a caller default instead of throwing. A single shared MD5 instance is
 * guarded by a lock, so hashing may be called from several threads.
 */
using JALNEDOR;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using VectorI2 = UnityEngine.Vector2Int;
using VectorI3 = UnityEngine.Vector3Int;

namespace CyroZa
{
    public static class StringHelper
    {
        /// <summary>
        /// Writes each primitive, string or DateTime instance field as "name,value" pairs joined by
        /// commas; for fields a=1 and s="x" the result is "a,1,s,x". A value containing ',' or ';'
        /// cannot be read back correctly by StringToObject/StringToObjects.
        /// </summary>
        public static string ObjectToString<T>(T v) where T : new()
        {
            char c = ',';
            Type t = typeof(T);
            StringBuilder sb = new StringBuilder();
            // Private fields are included, so the text carries the whole simple state. Reflection
            // does not guarantee field order, but reading back looks fields up by name, so order
            // does not matter.
            FieldInfo[] fs = t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            for (int i = 0; i < fs.Length; i++)
            {
                FieldInfo f = fs[i];
                Type ft = f.FieldType;
                // Fields of any other type, such as nested objects, arrays or enums, are skipped
                // silently and keep their default value after a round trip.
                if (ft.IsPrimitive || ft == typeof(string) || ft == typeof(DateTime))
                {
                    object oFv = f.GetValue(v);
                    sb.Append(f.Name);
                    sb.Append(c);
                    sb.Append(oFv);
                    sb.Append(c);
                }
            }
            if (sb.Length > 0)
            {
                // Every pair ends with a separator, so the last character is always one when the
                // builder is non-empty; dropping it leaves "a,1" rather than "a,1,".
                if (sb[sb.Length - 1] == c)
                    sb.Remove(sb.Length - 1, 1);
            }
            return sb.ToString();
        }
        /// <summary>
        /// Joins one ObjectToString record per element with ';'. An empty array gives "", and a
        /// null array throws.
        /// </summary>
        public static string ObjectsToString<T>(T[] vs) where T : new()
        {
            char c = ';';
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < vs.Length; i++)
            {
                T v = vs[i];
                sb.Append(ObjectToString(v));
                sb.Append(c);
            }
            if (sb.Length > 0)
            {
                if (sb[sb.Length - 1] == c)
                    sb.Remove(sb.Length - 1, 1);
            }
            return sb.ToString();
        }
        /// <summary>
        /// Creates a fresh T and fills it from the text. Returns default(T) when the token count is
        /// odd.
        /// </summary>
        public static T StringToObject<T>(string str) where T : new()
        {
            T v = new T();
            return StringToObject(str, v);
        }
        /// <summary>
        /// Fills the given instance in place and returns it, so existing values survive for fields
        /// the text does not name.
        /// </summary>
        public static T StringToObject<T>(string str, T v) where T : new()
        {
            char c = ',';
            string[] ss = str.Split(c);
            // Names and values must come in pairs. An empty string splits into one empty token, so
            // it also returns default(T) (null for classes).
            if (ss.Length % 2 != 0)
                return default(T);
            Type t = typeof(T);
            for (int i = 0; i < ss.Length; i += 2)
            {
                string fname = ss[i];
                // Unknown names are ignored, so text from a type with extra or renamed fields
                // still loads the matching fields.
                FieldInfo f = t.GetField(fname, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (f != null)
                {
                    // Convert.ChangeType throws on text it cannot convert, for example "abc" for
                    // an int field; the exception is not caught here.
                    f.SetValue(v, Convert.ChangeType(ss[i + 1], f.FieldType));
                }
            }
            return v;
        }
        /// <summary>
        /// Splits on ';' and parses each record. For reference types, records that fail the pair
        /// check come back null and are left out. For value types, default(T) is not null and is
        /// added.
        /// </summary>
        public static ListEx<T> StringToObjects<T>(string str) where T : new()
        {
            char c = ';';
            string[] ss = str.Split(c);
            ListEx<T> v_list = new ListEx<T>();
            for (int i = 0; i < ss.Length; i++)
            {
                T inst = StringToObject<T>(ss[i]);
                // Filters out failed records, including the empty one produced by a trailing ';'.
                if (inst != null)
                    v_list.Add(inst);
            }
            return v_list;
        }
        /// <summary>
        /// Null or "" returns default_value. Otherwise the result is true only for "true" in any
        /// letter case, so "1" or "yes" give false rather than the default.
        /// </summary>
        public static bool ParseBool(string s, bool default_value)
        {
            try
            {
                if (s == null)
                    return default_value;
                if (s == "")
                    return default_value;
                string sLower = s.ToLower();
                if ("true" == sLower)
                    return true;
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// Produces "x,y", the form StringToVector2 reads back. The float-to-text conversion uses
        /// the current culture.
        /// </summary>
        public static string Vector2ToString(Vector2 value)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(value.x).Append(",").Append(value.y);
            return sb.ToString();
        }
        public static string Vector3ToString(Vector3 value)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(value.x).Append(",").Append(value.y).Append(",").Append(value.z);
            return sb.ToString();
        }
        public static string VectorI2ToString(VectorI2 value)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(value.x).Append(",").Append(value.y);
            return sb.ToString();
        }
        public static string VectorI3ToString(VectorI3 value)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(value.x).Append(",").Append(value.y).Append(",").Append(value.z);
            return sb.ToString();
        }
        /// <summary>
        /// Expects at least two comma-separated numbers: fewer throws IndexOutOfRangeException, and
        /// extra parts are ignored. Conversion errors from Convert.ToSingle are not caught.
        /// </summary>
        public static Vector2 StringToVector2(string value)
        {
            string[] v_str = value.Split(',');
            Vector2 v;
            v.x = Convert.ToSingle(v_str[0]);
            v.y = Convert.ToSingle(v_str[1]);
            return v;
        }
        public static Vector3 String2Vector3(string value)
        {
            string[] v_str = value.Split(',');
            Vector3 v;
            v.x = Convert.ToSingle(v_str[0]);
            v.y = Convert.ToSingle(v_str[1]);
            v.z = Convert.ToSingle(v_str[2]);
            return v;
        }
        public static VectorI2 StringToVectorI2(string value)
        {
            string[] v_str = value.Split(',');
            VectorI2 v;
            v.x = Convert.ToInt32(v_str[0]);
            v.y = Convert.ToInt32(v_str[1]);
            return v;
        }
        /// <summary>
        /// Parses each part as an int and stores it in a float Vector3 component, so "1,2,3" yields
        /// (1f, 2f, 3f), and "1.5" throws.
        /// </summary>
        public static Vector3 String2VectorI3(string value)
        {
            string[] v_str = value.Split(',');
            Vector3 v;
            v.x = Convert.ToInt32(v_str[0]);
            v.y = Convert.ToInt32(v_str[1]);
            v.z = Convert.ToInt32(v_str[2]);
            return v;
        }
        /// <summary>
        /// Int shortcut for String2Array: "1,,3" with size 5 gives [1,0,3,0,0].
        /// </summary>
        public static int[] String2IntArray(string value, int size = 0, int defaultV = 0)
        {
            return String2Array<int>(value, size, defaultV);
        }
        public static string IntArray2String(int[] array)
        {
            return Array2String<int>(array);
        }
        /// <summary>
        /// 将 1,0,1,1,1 形式的string, 转为对应类型的数组
        /// </summary>
        public static T[] String2Array<T>(string value, int size = 0, T defaultV = default(T))
        {
            // The array is at least size long even if the text has fewer parts. Text with more
            // parts than size keeps all of them.
            string[] v_str = value.Split(',');
            T[] list = new T[Math.Max(size, v_str.Length)];
            for (int i = 0; i < v_str.Length; i++)
            {
                // An empty part, such as the middle of "1,,3", takes defaultV instead of being
                // converted. A non-empty part that fails conversion throws.
                if (!string.IsNullOrEmpty(v_str[i]))
                {
                    list[i] = (T)Convert.ChangeType(v_str[i], typeof(T));
                }
                else
                {
                    list[i] = defaultV;
                }
            }
            // Pads the tail: "1,2" with size 4 and defaultV 9 gives [1,2,9,9].
            for (int i = v_str.Length; i < size; i++)
            {
                list[i] = defaultV;
            }
            return list;
        }
        /// <summary>
        /// Joins elements with split between them and none at the ends: [1,2,3] gives "1,2,3" and
        /// [7] gives "7".
        /// </summary>
        public static string Array2String<T>(T[] arrayInt, char split = ',')
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < arrayInt.Length; i++)
            {
                sb.Append(Convert.ToString(arrayInt[i]));
                // The condition is true for every index except the last, which is how the
                // separator lands only between elements.
                if ((i > 0 && i < arrayInt.Length - 1) || (i == 0 && arrayInt.Length > 1))
                {
                    sb.Append(split);
                }
            }
            return sb.ToString();
        }
        /// <summary>
        /// 堆栈转成字符串
        /// </summary>
        public static string StackFrameArrayToString(StackFrame[] stacks)
        {
            // Writes one CRLF-terminated line per frame: file, line, column, then method
            // signature. A null or empty array returns "".
            string str = string.Empty;
            if (stacks == null || stacks.Length == 0)
            {
                return str;
            }
            int reduceL = stacks.Length;
            for (int i = 0; i < reduceL; i++)
            {
                var stack = stacks[i];
                str += string.Format("{0} {1} {2} {3}\r\n", stack.GetFileName(), stack.GetFileLineNumber(), stack.GetFileColumnNumber(), stack.GetMethod().ToString());
            }
            return str;
        }
        /// <summary>
        /// 安全转换，失败返回默认值
        /// </summary>
        public static long ParseLong(string s, long def_value = 0)
        {
            try
            {
                // Any exception, whether from null, bad format or overflow, returns def_value.
                return long.Parse(s);

            }
            catch (Exception)
            {
                return def_value;
            }
        }
        /// <summary>
        /// 安全转换，失败返回默认值
        /// </summary>
        public static int ParseInt(string s, int def_value = 0)
        {
            try
            {
                // Returns def_value on null, bad format or values outside the int range, such as
                // "3000000000".
                return int.Parse(s);

            }
            catch (Exception)
            {
                return def_value;
            }
        }
        /// <summary>
        /// 安全转换，失败返回默认值
        /// </summary>
        public static int IntParse(string s, int def_value = 0)
        {
            try
            {
                // Same behavior as ParseInt.
                return System.Int32.Parse(s);

            }
            catch (Exception)
            {
                return def_value;
            }
        }
        /// <summary>
        /// 安全转换，失败返回默认值
        /// </summary>
        public static float FloatParse(string s, float def_value = 0.0f)
        {
            try
            {
                // Parsing follows the current culture's decimal separator.
                return float.Parse(s);
            }
            catch (Exception)
            {
                return def_value;
            }
        }

        /// <summary>
        /// 合并多个字符串
        /// </summary>
        public static string MergeStringList(ListEx<string> str_list, string sep = "")
        {
            string ret = "";
            for (int i = 0; i < str_list.Count; i++)
            {
                // Puts sep only between items: ["a","b","c"] with "-" gives "a-b-c". An empty list
                // gives "".
                if (i > 0)
                    ret += sep;
                ret += str_list[i];
            }
            return ret;
        }
        /// <summary>
        /// 把字节数组转换为16进制的字符串 (字符串长度 = 2 * 写入长度 write_len)
        /// </summary>
        /// <param name="buff"> 输入数组</param>
        /// <param name="offset"> 输入数组的偏移量</param>
        /// <param name="write_len"> 写入长度</param>
        public static string BytesToHexString(byte[] buff, int offset, int write_len)
        {
            // Rejects ranges that run past the buffer, logging and returning "" rather than
            // throwing.
            if (offset + write_len > buff.Length)
            {
                Singleton<LogHelper>.Inst.Log.ErrorFormat("Exp890932 Invalid write len !");
                return "";
            }

            string str16 = "";
            int rangeL = offset + write_len;
            for (int i = offset; i < rangeL; i++)
            {
                int a = buff[i];
                // Splits the byte into two 4-bit nibbles, each printed as one uppercase hex digit.
                // 171 gives 10 and 11, which becomes "AB"; 5 becomes "05".
                int a_high4 = a / 16;
                int a_low4 = a % 16;
                string str_hex = string.Format("{0:X}{1:X}", a_high4, a_low4);
                // Each nibble is 0–15, so every byte gives exactly two characters; the logged
                // checks only report a length mismatch.
                if (str_hex.Length != 2)
                {
                    Singleton<LogHelper>.Inst.Log.ErrorFormat("Exp890932 Invalid hex str, byte {0}, str '{1}'. !", a, str_hex);
                }
                str16 += str_hex;
            }
            if (str16.Length != write_len * 2)
            {
                Singleton<LogHelper>.Inst.Log.ErrorFormat("Exp890933 Invalid result, write len {0}, str len {1} !", write_len, str16.Length);
            }
            return str16;
        }

        /// <summary>
        /// 把16进制的字符串转回到数组
        /// </summary>
        /// <param name="buff"> 输出数组</param>
        /// <param name="offset"> 写入偏移量</param>
        /// <returns>写入的长度</returns>
        public static int HexStringToBytes(string s, byte[] buff, int offset)
        {
            // Reads the string two characters at a time and writes one byte per pair, starting at
            // buff[offset]. "0AFF" at offset 2 sets buff[2]=0x0A and buff[3]=0xFF and returns 2.
            int write_len = 0;
            for (int i = offset, j = 0; j < s.Length; j += 2, i++)
            {
                // A trailing odd character is dropped, and the mismatch check below logs it.
                if (j + 1 >= s.Length)
                {
                    break;
                }
                // Stops at the end of the buffer instead of throwing. The returned count then
                // tells how many bytes were actually written.
                if (i >= buff.Length)
                {
                    Singleton<LogHelper>.Inst.Log.ErrorFormat("Exp890951 Invalid buff index, str len '{0}', buff len {1}, offset {2} !", s.Length, buff.Length, offset);
                    break;
                }
                // Parses base 16 in either letter case. A pair that is not hex throws
                // FormatException.
                byte b = Convert.ToByte(s.Substring(j, 2), 16);
                buff[i] = b;
                write_len++;
            }
            // Logs when the whole string was not consumed, whether from an odd length or a full
            // buffer.
            if (s.Length != write_len * 2)
            {
                Singleton<LogHelper>.Inst.Log.ErrorFormat("Exp890934 Invalid result, byte len {0}, str len {1} !", write_len, s.Length);
            }
            return write_len;
        }

        /// <summary>
        /// True when text follows the first ':' and that text parses as an int. "host:80" is true,
        /// while ":80", "host:" and "a:b:80" are false because the part after the first colon is
        /// "b:80".
        /// </summary>
        public static bool ContainsPort(string str)
        {
            int idx = str.IndexOf(':');
            if (idx <= 0)
                return false;
            if ((idx + 1 >= str.Length))
                return false;
            string port_str = str.Substring(idx + 1, str.Length - (idx + 1));
            int port = 0;
            try
            {
                port = int.Parse(port_str);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Splits at the first ':' into an IP part for IPAddress.TryParse and an int port. Outputs
        /// are reset first, but ip may be left set when only the port fails.
        /// </summary>
        public static bool TryParseIpPortString(string str, out IPAddress ip, out int port)
        {
            ip = null;
            port = 0;
            int idx = str.IndexOf(':');
            if (idx <= 0)
                return false;
            if ((idx + 1 >= str.Length))
                return false;
            string ip_str = str.Substring(0, idx);
            string port_str = str.Substring(idx + 1, str.Length - (idx + 1));
            try
            {
                if (!IPAddress.TryParse(ip_str, out ip))
                    return false;
                port = int.Parse(port_str);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// One hash instance shared by every call. ComputeHash keeps internal state, so all use
        /// goes through the lock below.
        /// </summary>
        static System.Security.Cryptography.MD5 md5 = MD5.Create();
        public static string GetMD5HashString(string sourceStr)
        {
            return GetMD5HashString(System.Text.Encoding.UTF8, sourceStr);
        }
        /// <summary>
        /// Hashes the encoded bytes and returns 32 lowercase hex characters. The same text under
        /// different encodings can give different digests.
        /// </summary>
        public static string GetMD5HashString(System.Text.Encoding encode, string sourceStr)
        {
            StringBuilder Str = new StringBuilder();
            // Serializes callers from different threads on the shared MD5 object.
            lock (md5)
            {
                Byte[] md5Byte = md5.ComputeHash(encode.GetBytes(sourceStr));
                for (int i = 0; i < md5Byte.Length; i++)
                {
                    Str.Append(md5Byte[i].ToString("x2"));
                }
            }
            return Str.ToString();
        }
    }
}
