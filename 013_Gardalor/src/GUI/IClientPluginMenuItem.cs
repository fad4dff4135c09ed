using System.Windows.Media;

namespace Gardalor.GUI
{
    /// <summary>A plug-in's button on the client's tool panel, which opens the plug-in's window.</summary>
    public interface IClientPluginMenuItem
    {
        string Header { get; }

        Geometry PathImage { get; }

        /// <summary>Whether any channel runs the analysts that the window serves.</summary>
        bool HasActivePlugins(IPluginClientToolSet pluginToolSet);

        void ShowWindow(IPluginClientToolSet pluginToolSet);
    }
}
