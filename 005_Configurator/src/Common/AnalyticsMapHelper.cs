using System;
using System.Collections.Generic;

namespace Configurator.Common
{
    /// <summary>What the configurator knows of the analysts' needs.</summary>
    internal static class AnalyticsMapHelper
    {
        /// <summary>No analyst runs without the motion detector (ChannelAnalyzeSettingsVm: every plug-in needs it), so the set is empty.</summary>
        public static readonly IReadOnlyCollection<Guid> AnalyticsNotRequiredMcMotionDetector = new HashSet<Guid>();
    }
}
