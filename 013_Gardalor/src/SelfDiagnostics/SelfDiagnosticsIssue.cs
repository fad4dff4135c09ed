using System;
using System.Collections.Generic;

namespace Gardalor.SelfDiagnostics
{
    /// <summary>Whether a self-diagnostic issue of a server still stands.</summary>
    public enum SelfDiagnosticsIssueStatus
    {
        Success,
        Warning,
        Error
    }

    [Serializable]
    public class SelfDiagnosticsIssue
    {
        public SelfDiagnosticsIssueStatus SelfDiagnosticsIssueStatus { get; set; }
    }

}
