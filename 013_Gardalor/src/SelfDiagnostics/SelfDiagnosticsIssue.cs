using System;
using System.Collections.Generic;

namespace Gardalor.SelfDiagnostics
{
    [Serializable]
    public class SelfDiagnosticsIssue
    {
    }

}
