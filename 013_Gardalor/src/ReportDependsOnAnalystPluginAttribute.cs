using System;

namespace Gardalor
{
    /// <summary>
    /// Данный отчет работает только тогда, когда задействован плагин analyst.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class ReportDependsOnAnalystPluginAttribute : Attribute
    {
        public string Value { get; set; }

        /// <summary>
        /// Stores the string unchanged; null or empty is not rejected here.
        /// </summary>
        public ReportDependsOnAnalystPluginAttribute(string value)
        {
            Value = value;
        }
    }
}
