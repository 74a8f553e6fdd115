using System.Text.RegularExpressions;

public static class StringUtilEx
{
    /// <summary>
    /// Turns the escapes in a text from the tables or the server (\n, \t, \uXXXX, \\ …) into the
    /// characters they stand for.
    /// </summary>
    public static string DecodeEscapString(string str)
    {
        return Regex.Unescape(str);
    }
}
