/*
 * Assembly-level attribute that carries two optional timestamps, one for compile time and one for
 * commit time, given either as DateTime values or as strings.
 */
using System;

namespace Recar2
{
    [AttributeUsage(AttributeTargets.Assembly)]
    internal sealed class AssemblyTimeStampAttribute : Attribute
    {
        public AssemblyTimeStampAttribute(DateTime compileTimeStamp, DateTime commitTimeStamp) {
            this.CompileTimeStamp = compileTimeStamp;
            this.CommitTimeStamp = commitTimeStamp;
        }

        /// <summary>
        /// Each string is parsed separately with DateTime.TryParse under the current culture. A
        /// string that does not parse, including null, leaves that property null instead of
        /// throwing.
        /// </summary>
        public AssemblyTimeStampAttribute(string compileDate, string commitDate) {
            DateTime dt;
            this.CompileTimeStamp = DateTime.TryParse(compileDate, out dt) ? dt : default(DateTime?);
            this.CommitTimeStamp = DateTime.TryParse(commitDate, out dt) ? dt : default(DateTime?);
        }

        public DateTime? CompileTimeStamp { get; }

        public DateTime? CommitTimeStamp { get; }
    }
}
