/*
 * Class attribute holding one string, Value, set by the constructor and writable afterwards.
 */
using System;

namespace Gardalor
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ReportLocalizedNameAttribute : Attribute
    {
        public string Value { get; set; }

        public ReportLocalizedNameAttribute(string value)
        {
            Value = value;
        }
    }
}
