/*
 * Exposes the grid cell full-screen controller and report opening for a plugin, plus an obsolete
 * value-check delegate.
 */
using System;
using Gardalor.GUI.Reports;

namespace Gardalor.GUI
{
    public interface IGuiScreensInteractionController
    {
        IFullScreenController GridCellFullScreenController { get; }

        void OpenReports(Guid pluginId, IPluginReportSettings pluginReportSettings);
    }

    [Obsolete]
    public delegate bool ParameterCheckDelegate<in T>(T newValue);
}
