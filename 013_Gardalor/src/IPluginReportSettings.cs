namespace Gardalor
{
    /// <summary>
    /// Параметры настройки объекта <see cref="IPluginReport"/>.
    /// </summary>
    public interface IPluginReportSettings
    {
        /// <summary>
        /// Called by a report on the settings it receives in IPluginReport.Initialize to reach the
        /// plugin tool set.
        /// </summary>
        IPluginToolSet GetPluginToolSet();
    }
}
