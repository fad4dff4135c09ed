using System;

namespace GUISDK.Reports
{
    /// <summary>A report cannot be built; the message is shown to the user as it is.</summary>
    public class ReportBuildingException : Exception
    {
        public ReportBuildingException(string message) : base(message)
        {
        }
    }
}
