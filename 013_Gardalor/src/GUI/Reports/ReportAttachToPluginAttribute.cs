/*
 * An attribute that ties a class to a plugin by a string Value. AllowMultiple lets one class name
 * several plugins.
 */
using System;

namespace Gardalor.GUI.Reports
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class ReportAttachToPluginAttribute : Attribute
    {
        public String Value
        {
            get;
            set;
        }

        public ReportAttachToPluginAttribute(String value)
        {
            // Null throws ArgumentNullException, so an attribute built here starts with a non-null
            // Value.
            if (value == null)
                throw new ArgumentNullException("value");

            Value = value;
        }
    }
}
