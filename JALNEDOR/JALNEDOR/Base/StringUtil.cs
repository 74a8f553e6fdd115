/*
 * String helpers for building SQL text, joining lists, converting bytes to and from hexadecimal,
 * and splitting host:port text. The hex helpers report size mismatches through Context.ErrorFormat
 * rather than throwing, and return what they managed to produce.
 */
using System;
using System.Text;
using System.Collections.Generic;


namespace JALNEDOR.Base
{
    using GameType = System.UInt32;
    using PlayerIdType = System.Int32;
    using ServerType = System.UInt32;
    using TableSliptType = System.UInt32;
    using TypeVersionType = System.UInt32;

    public class StringUtil
    {

        public static string ConvertToMsqlESC(string src)
        {
            StringBuilder strBuilder = new StringBuilder();
            // Backslash, both quote marks, NUL, newline, tab, carriage return and percent each get
            // a backslash placed before them with the character itself kept; everything else is
            // copied as is, so a'b becomes a\'b.
            for (int i = 0; i < src.Length; i++)
            {
                char chr = src[i];
                if ('\\' == chr)
                    strBuilder.Append("\\\\");
                else if (chr == '\'')
                    strBuilder.Append("\\'");
                else if (chr == '"')
                    strBuilder.Append("\\\"");
                else if (chr == 0)
                    strBuilder.Append("\\\0");
                else if (chr == '\n')
                    strBuilder.Append("\\\n");
                else if (chr == '\t')
                    strBuilder.Append("\\\t");
                else if (chr == '\r')
                    strBuilder.Append("\\\r");
                else if (chr == '%')
                    strBuilder.Append("\\%");
                else
                    strBuilder.Append(chr);
            }
            return strBuilder.ToString();
        }



        public static string ConvertToStrList<T>(IEnumerable<T> src_list, char sep = ',')
        {
            string url_ids = "";
            int i = 0;
            foreach (var t in src_list)
            {
                // The separator goes before every item but the first, so 1, 2, 3 gives 1,2,3 and
                // an empty sequence gives an empty string.
                if (i > 0) url_ids += sep.ToString();
                url_ids += t.ToString();
                i++;
            }

            return url_ids;
        }


        public static string MergeStringList(string[] segs, string sep)
        {
            string ret = "";
            for (int i = 0; i < segs.Length; i++)
            {
                if (i > 0)
                    ret += sep;
                ret += segs[i];
            }
            return ret;
        }

        // 字节数组转换为16进制表示的字符串
        public static string BytesToHexString(byte[] buff, int offset, int write_len)
        {
            // Only the end of the range is checked against the buffer; when it overruns, the error
            // is logged and an empty string returned.
            if (offset + write_len > buff.Length)
            {
                Context.ErrorFormat("Exp890932 Invalid write len !");
                        return "";
            }

            string write_msg = "";
            int end = offset + write_len;
            for (int i = offset; i < end; i++)
            {
                int v = buff[i];
                int high = v / 16;
                int low = v % 16;
                // Each nibble prints as one uppercase hex digit, so byte 171 splits into 10 and 11
                // and yields AB, and every byte adds exactly two characters.
                string tmp = string.Format("{0:X}{1:X}", high, low);

                if (tmp.Length != 2)
                {
                    Context.ErrorFormat("Exp890932 Invalid hex str, byte {0}, str '{1}'. !", v, tmp);
                }
                write_msg += tmp;
            }

            if (write_msg.Length != write_len * 2)
            {
                Context.ErrorFormat("Exp890937 Invalid result, write len {0}, str len {1} !", write_len, write_msg.Length);
            }

            return write_msg;
        }


        // 16进制数字字符串转换字节数组，十六进制转换为十进制
        public static int HexStringToBytes(string s, byte[] buff, int offset)
        {
            int r_len = 0;

            for (int i = offset, j = 0; j < s.Length; j = j + 2, i++)
            {
                // Characters are taken in pairs and an odd final character is skipped, so 0A1
                // fills one byte, returns 1 and logs Exp890939 since 3 is not 2.
                if ((j + 1) >= s.Length)
                {
                    break;
                }
                // Writing stops when the buffer is full, logging the sizes; bytes already written
                // stay.
                if (i >= buff.Length)
                {
                    Context.ErrorFormat("Exp890951 Invalid buff index, str len '{0}', buff len {1}, offset {2} !", s.Length, buff.Length, offset);
                    break;
                }

                var one = System.Convert.ToByte(s.Substring(j, 2), 16);
                buff[i] = one;
                ++r_len;

            }

            if (s.Length != r_len * 2)
            {
                Context.ErrorFormat("Exp890939 Invalid result, byte len {0}, str len {1} !", r_len, s.Length);
            }
            return r_len;
        }
        
        public static bool ParseIpPort(string address, out string ip, out int port)
        {
            ip = ""; port = 0;
            // Exactly one colon is accepted, so host:8080 gives ip host and port 8080, while text
            // with more colons returns false.
            var segs = address.Split(':');
            if (segs.Length != 2)
            {
                return false;
            }

            try
            {
                ip = segs[0];
                // ip is set before parsing, so a bad port returns false with ip already holding
                // the first segment and port 0.
                port = int.Parse(segs[1]);
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }
    }
}
