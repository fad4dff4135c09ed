/*
 * Reports supply settings and presentation controls, build or cancel on request, and signal
 * success or an error message through events.
 */
using System;

namespace Gardalor.GUI.Reports
{
    public interface IReport : IService, IDisposable
    {
        Guid PluginId { get; }
        string ButtonReportText { get; }

        event Action SuccesCompleted;
        event Action<string> ExeptionOccured;

        bool IsAutoBuildReportAtStartup { get; }
        bool IsReportContentScrollDisabled { get; }

        object GetSettingsControl();
        object GetPresentationControl();

        void BuildReport();
        void CancelReportBuilding();
    }

    public interface IPluginReport : IReport
    {
        void Initialize(IPluginClientToolSet pluginClientReportSettings, IPluginReportSettings pluginReportSettings, IFullScreenController fullScreenController);

        /// <summary>
        /// The new modifier hides IReport.PluginId, so which getter runs depends on whether the
        /// reference is typed IPluginReport or IReport.
        /// </summary>
        new Guid PluginId { get; }
    }
}
