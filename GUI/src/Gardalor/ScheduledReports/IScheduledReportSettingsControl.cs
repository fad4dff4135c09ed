using System;
using CommonTools.ScheduledReports;

namespace Gardalor.ScheduledReports
{
    /// <summary>A plug-in's control for the settings of its scheduled reports, shown by the scheduled report editor.</summary>
    public interface IScheduledReportSettingsControl
    {
        /// <summary>The report types that the settings allow as they stand.</summary>
        IScheduledReportCapability Capability { get; }

        event Action<IScheduledReportCapability> CapabilityChanged;

        /// <summary>The user changed a setting.</summary>
        event Action SettingsChanged;

        IScheduledReportSettings GetReportSettings();

        /// <summary>The editor's report period, for the settings that depend on it.</summary>
        void SetReportPeriod(int periodCount, PeriodType periodType);
    }

    /// <summary>A plug-in part that makes the settings control of its scheduled reports.</summary>
    public interface IScheduledReportSettingsControlCreator
    {
        IScheduledReportSettingsControl CreateReportSettingsControl(IScheduledReportSettings reportSettings, IPluginClientToolSet pluginClientToolSet);
    }
}
