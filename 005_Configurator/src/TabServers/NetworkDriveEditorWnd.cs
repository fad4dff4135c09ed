using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Gardalor.ClientServer;
using Gardalor.Common;
using Gardalor.Config;

namespace Configurator.TabServers
{
    /// <summary>
    /// The network drives that the server connects (a local path, the network path, the login and password), in its
    /// plainest form: a row per drive, Add, OK and Cancel. OK leaves the edited copy of the settings in ChangedSettings.
    /// </summary>
    public class NetworkDriveEditorWnd : Window
    {
        private readonly StackPanel _rows = new StackPanel();
        private readonly List<TextBox[]> _fields = new List<TextBox[]>();

        public NetworkDriveEditorWnd(ServerSettings settings, List<ArchiveDriveInfo> drives)
        {
            ChangedSettings = DeepCopyHelper.DeepCopy(settings);
            Width = 640;
            SizeToContent = SizeToContent.Height;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            Title = string.Join(", ", (drives ?? new List<ArchiveDriveInfo>()).Where(d => d.DriveType == System.IO.DriveType.Network).Select(d => d.Name));

            foreach (var drive in ChangedSettings.networkDrives)
                AddRow(drive);

            var add = new Button { Content = "+", Width = 32, HorizontalAlignment = HorizontalAlignment.Left };
            add.Click += (s, e) => AddRow(new NetworkDriveSettings());
            var ok = new Button { Content = "OK", Width = 80, IsDefault = true };
            ok.Click += (s, e) => { Save(); DialogResult = true; };
            var cancel = new Button { Content = "Cancel", Width = 80, IsCancel = true };
            var buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttons.Children.Add(ok);
            buttons.Children.Add(cancel);

            var panel = new StackPanel { Margin = new Thickness(8) };
            panel.Children.Add(_rows);
            panel.Children.Add(add);
            panel.Children.Add(buttons);
            Content = panel;
        }

        /// <summary>The server settings with the edited network drives.</summary>
        public ServerSettings ChangedSettings { get; private set; }

        private void AddRow(NetworkDriveSettings drive)
        {
            var fields = new[]
            {
                new TextBox { Text = drive.localPath, Width = 100 },
                new TextBox { Text = drive.networkPath, Width = 240 },
                new TextBox { Text = drive.login, Width = 110 },
                new TextBox { Text = drive.pass, Width = 110 }
            };
            var row = new StackPanel { Orientation = Orientation.Horizontal };
            foreach (var field in fields)
                row.Children.Add(field);
            _rows.Children.Add(row);
            _fields.Add(fields);
        }

        private void Save()
        {
            ChangedSettings.networkDrives = _fields
                .Where(f => !string.IsNullOrWhiteSpace(f[0].Text) || !string.IsNullOrWhiteSpace(f[1].Text))
                .Select(f => new NetworkDriveSettings { localPath = f[0].Text.Trim(), networkPath = f[1].Text.Trim(), login = f[2].Text, pass = f[3].Text })
                .ToList();
        }
    }
}
