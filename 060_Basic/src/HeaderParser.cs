using System;

/// <summary>Reads values out of HTTP header lines such as a camera's WWW-Authenticate challenge.</summary>
internal static class HeaderParser
{
    /// <summary>
    /// The value that follows key in header: one opening character of startChars after the key is skipped, and the
    /// value runs to the first character of endChars (or to the end). Null when the key is not there.
    /// </summary>
    public static string ExtractValue(string header, string key, char[] startChars, char[] endChars)
    {
        var keyIndex = header.IndexOf(key, StringComparison.OrdinalIgnoreCase);
        if (keyIndex < 0)
            return null;
        var start = keyIndex + key.Length;
        if (start < header.Length && Array.IndexOf(startChars, header[start]) >= 0)
            start++;
        var end = header.IndexOfAny(endChars, start);
        return end < 0 ? header.Substring(start).Trim() : header.Substring(start, end - start);
    }
}
