using System.Windows;
using Gardalor.Archiving;
using Gardalor.Config;
using Gardalor.ConfigAcquiring;
using Gardalor.RealTimeFrameProviding;

namespace Gardalor.LtvGorizontOrionBridge
{
    /// <summary>
    /// The bridge program: the link to the video server of its settings, the sync thread with Orion, the settings
    /// window and the tray icon; it runs until Exit of the tray's menu.
    /// </summary>
    public partial class App
    {
        private void App_OnStartup(object sender, StartupEventArgs e)
        {
            var bridge = LtvGorizontBridge.Instance = new LtvGorizontBridge();
            var controller = bridge.ConfigController;
            var channelsConfigReader = new ChannelsConfigReader(controller);
            var syncThread = SyncThread.Instance = new SyncThread(controller, new ArchiveFramesReceiverFabric(channelsConfigReader),
                channelsConfigReader, new MultiServerConfigReader(controller));
            bridge.SystemEvents = (IClientRealTimeSystemEventsChannel)syncThread.RealTimeSystemEventsChannel;
            SettingsForm.Instance = new SettingsForm();
            Kostyl.Initialize(() => SettingsForm.Instance.Show(), Shutdown);
            syncThread.Start();
        }

        private void App_OnExit(object sender, ExitEventArgs e)
        {
            SyncThread.Instance?.Stop();
            Kostyl.Release();
        }
    }
}
