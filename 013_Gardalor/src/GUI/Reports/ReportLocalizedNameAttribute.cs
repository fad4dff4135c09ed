/*
 * An attribute that gives a class one string Value, at most once per class. Unlike the plugin
 * attribute, null is not rejected.
 */
using System;

namespace Gardalor.GUI.Reports
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ReportLocalizedNameAttribute : Attribute
    {
        public String Value { get; set; }

        public ReportLocalizedNameAttribute(String value)
        {
            Value = value;
        }
    }
}
