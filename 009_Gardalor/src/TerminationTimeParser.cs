/*
 * Turns a termination time into UTC: a value starting with "P" is an XML duration added to now;
 * anything else is an XML dateTime.
 */
using System;
using System.Xml;

internal static class TerminationTimeParser
{
    public static DateTime ParseTerminationTime(string terminationTime)
    {
        if (terminationTime.StartsWith("P"))
        {
            TimeSpan duration = XmlConvert.ToTimeSpan(terminationTime);
            return DateTime.UtcNow + duration;
        }
        return XmlConvert.ToDateTime(terminationTime, XmlDateTimeSerializationMode.Utc);
    }
}
