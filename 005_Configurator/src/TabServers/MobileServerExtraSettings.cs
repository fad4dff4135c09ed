using System;
using System.Windows.Controls;
using Gardalor;
using Gardalor.Common;

namespace Configurator.TabServers
{
    /// <summary>
    /// The mobile gateway's settings on the server settings editor (its plainest form: the gateway's port, its push
    /// notifications and whether the server relays the gateway's answers). SaveSettings hands the edited copy on.
    /// </summary>
    public class MobileServerExtraSettings : UserControl
    {
        private readonly TextBox _port = new TextBox { MinWidth = 80 };
        private readonly CheckBox _mobilePush = new CheckBox { Content = "Push" };
        private readonly CheckBox _proxy = new CheckBox { Content = "Proxy" };
        private GatewaySettings _settings;

        public MobileServerExtraSettings()
        {
            var panel = new StackPanel();
            panel.Children.Add(_port);
            panel.Children.Add(_mobilePush);
            panel.Children.Add(_proxy);
            Content = panel;
        }

        /// <summary>The edited settings, when SaveSettings is called.</summary>
        public event Action<GatewaySettings> SettingsSaved;

        public void Initialize(GatewaySettings settings)
        {
            _settings = settings ?? new GatewaySettings();
            _port.Text = _settings.Port.ToString();
            _mobilePush.IsChecked = _settings.IsMobilePushEnabled;
            _proxy.IsChecked = !_settings.ForbidProxy;
        }

        public void SaveSettings()
        {
            if (_settings == null)
                return;
            var saved = DeepCopyHelper.DeepCopy(_settings);
            int port;
            if (int.TryParse(_port.Text, out port) && port > 0 && port <= 65535)
                saved.Port = port;
            saved.IsMobilePushEnabled = _mobilePush.IsChecked == true;
            saved.ForbidProxy = _proxy.IsChecked != true;
            SettingsSaved?.Invoke(saved);
        }
    }
}
