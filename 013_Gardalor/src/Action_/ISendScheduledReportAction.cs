using Gardalor.Config;

namespace Gardalor.Action_
{
    /// <summary>A scheduled task's action that sends an analyst's report (the plug-ins' scheduled reports).</summary>
    public interface ISendScheduledReportAction : IAction
    {
    }

    /// <summary>The settings control of an <see cref="ISendScheduledReportAction"/>: it reads the channel's analysts through the client's tool set.</summary>
    public interface ISendScheduledReportActionSettingsControl
    {
        IPluginClientToolSet PluginClientToolSet { get; set; }

        SecChannel SecChannel { get; set; }
    }
}
