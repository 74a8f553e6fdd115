/*
 * Looks up display text by key in the UiStringData template table and turns the table's bracket
 * markup into Unity rich text. Keys with no entry come back as the key itself. The overload with
 * arguments then applies string.Format, and it keeps the unformatted text if formatting throws.
 */
using System;
using System.Collections.Generic;
using CyroZa;
using System.Text.RegularExpressions;

 public class TextManager
    {
        public static string GetString(string strKey)
        {
            UiStringTpl clas = TemplateManager.GetTemplateData<UiStringData>().GetTpl(strKey);
            // The fallback key is returned raw: it never passes through HandleSpecialChar.
            if (clas == null)
                return strKey;

            return HandleSpecialChar(clas.Text);
        }

        public static string GetString(string strKey, params object[] args)
        {
            string strValue = string.Empty;
            strValue = GetString(strKey);

            // With no arguments, Format is skipped, so literal braces in the text cannot raise a
            // format error.
            if (args == null || args.Length <= 0)
                return strValue;

            try
            {
                return string.Format(strValue, args);
            }
            catch (Exception)
            {
                return strValue;
            }
        }


   
        private static string HandleSpecialChar(string str)
        {
            if (str.Contains("[n]"))
            {
                str = str.Replace("[n]", "\n");
            }
            str = str.Replace("[color]", "</color>");
            str = str.Replace("[/color]", "</color>");

            // Matches "[color=" followed by '#' and eight or six word characters, or a
            // single-digit placeholder such as "{0}", and then ']'. For example "[color=#FF0000]"
            // becomes "<color=#FF0000>".
            Regex reg = new Regex("\\[color=(#(\\w{8}|\\w{6}))]|\\[color=({\\d})]");
            Match match = reg.Match(str);
            List<string> mathcList = new List<string>();
            // Matches are collected before any replacement, because str.Replace would otherwise
            // change the string the Match chain is walking.
            while (match.Success)
            {
                mathcList.Add(match.Groups[0].Value);
                match = match.NextMatch();
            }
            for (int i = 0; i < mathcList.Count; ++i)
            {
                string convertStr = mathcList[i];
                string repStr = string.Copy(convertStr);
                repStr = repStr.Replace("[", "<");
                repStr = repStr.Replace("]", ">");
                // Replace rewrites every occurrence of the same tag text, so a repeated tag is
                // handled on its first pass.
                str = str.Replace(convertStr, repStr);
        }
           
            return str;
        }


}
