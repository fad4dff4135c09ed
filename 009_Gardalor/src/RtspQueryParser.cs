using System;
using System.Collections.Generic;

/// <summary>The parameters of an RTSP URL's query ("rtsp://host/?channelid=...&amp;mode=archive"), names without case.</summary>
internal static class RtspQueryParser
{
    public static Dictionary<string, string> ParseQuery(string url)
    {
        var result = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        var question = url.IndexOf('?');
        if (question < 0)
            return result;
        foreach (var pair in url.Substring(question + 1).Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
        {
            var equals = pair.IndexOf('=');
            var name = Uri.UnescapeDataString(equals < 0 ? pair : pair.Substring(0, equals)).Trim();
            var value = equals < 0 ? string.Empty : Uri.UnescapeDataString(pair.Substring(equals + 1).Replace('+', ' '));
            result[name] = value;
        }
        return result;
    }
}
