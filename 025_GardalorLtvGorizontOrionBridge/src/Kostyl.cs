using System;
using System.Windows;
using Forms = System.Windows.Forms;

namespace Gardalor.LtvGorizontOrionBridge
{
    /// <summary>
    /// The bridge's tray icon: the sync thread's status as its text, a menu with the settings, the live windows of the
    /// mapped cameras (the channels submenu) and the exit.
    /// </summary>
    public static class Kostyl
    {
        private static Forms.NotifyIcon _icon;
        private static Forms.MenuItem _channels;
        private static SyncThreadStatus _status;

        /// <summary>While false, status changes are kept but not shown (a restart's intermediate states).</summary>
        public static bool ShowCurrentStatus { get; set; }

        public static void Initialize(Action showSettings, Action exit)
        {
            ShowCurrentStatus = true;
            _channels = new Forms.MenuItem("Cameras");
            _channels.Popup += (s, e) => FillChannelsSubMenu();
            _channels.MenuItems.Add("-");
            var menu = new Forms.ContextMenu();
            menu.MenuItems.Add("Settings", (s, e) => showSettings());
            menu.MenuItems.Add(_channels);
            menu.MenuItems.Add("-");
            menu.MenuItems.Add("Exit", (s, e) => exit());
            _icon = new Forms.NotifyIcon { Icon = System.Drawing.SystemIcons.Application, ContextMenu = menu, Visible = true };
            _icon.DoubleClick += (s, e) => showSettings();
            Show();
        }

        public static void SetSyncThreadStatus(SyncThreadStatus status)
        {
            _status = status;
            Trace.Message("Sync thread: " + status);
            if (ShowCurrentStatus)
                Application.Current?.Dispatcher.BeginInvoke(new Action(Show));
        }

        /// <summary>Empties the channels submenu (the channels are made again).</summary>
        public static void ClearChannelsSubMenu()
        {
            Application.Current?.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (_channels != null)
                {
                    _channels.MenuItems.Clear();
                    _channels.MenuItems.Add("-");
                }
            }));
        }

        public static void Release()
        {
            if (_icon != null)
                _icon.Dispose();
        }

        private static void FillChannelsSubMenu()
        {
            _channels.MenuItems.Clear();
            var settings = Settings.Instance;
            var config = Loader.ClientCmnConfig;
            lock (settings.LtvGorizontIds)
            {
                for (int i = 0; i < settings.LtvGorizontIds.Count; i++)
                {
                    if (settings.OrionIds[i] == -1)
                        continue;
                    Guid id = settings.LtvGorizontIds[i];
                    var channel = config == null ? null : config.ChannelsConfig.GetChannel(id);
                    _channels.MenuItems.Add(settings.OrionIds[i] + ": " + (channel == null ? id.ToString() : channel.Name),
                        (s, e) => SyncThread.Instance.CreateAndShowMonitor(id, false));
                }
            }
            if (_channels.MenuItems.Count == 0)
                _channels.MenuItems.Add("-");
        }

        private static void Show()
        {
            if (_icon != null)
                _icon.Text = "Orion bridge: " + _status;
        }
    }
}
