/*
 * Dialog logic that edits a MonitoringInfo object: monitoring password, address, push interval and
 * which servers are monitored. The constructor copies the stored values into dependency properties
 * and controls, and fills an observable list of servers. When there are four or more servers, a
 * select-all row with Guid.Empty as its id goes at the top. Address edits are parsed in a
 * property-changed callback that stores a TCP URL and flags whether parsing succeeded. Checkbox
 * clicks keep MonitoringInfo's server list in step with the rows, and ApplySettings writes every
 * value back and closes the dialog with a true result.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Gardalor.Config;
using Gardalor.GUI;
using Gardalor.Util;
using Configurator.Monitoring;
using GUISDK.Controls;
using MonitoringStrings = Localization.Strings.Configurator.Monitoring;

namespace Configurator
{
    /// <summary>
    /// Логика взаимодействия для MonitoringSettings.xaml
    /// </summary>
    public partial class MonitoringSettings
    {
        /// <summary>
        /// Bound command that commits the dialog; the constructor sets it to a RelayCommand
        /// wrapping ApplySettings.
        /// </summary>
        public static readonly DependencyProperty ApplyCommandProperty = DependencyProperty.Register(
            "ApplyCommand", typeof(ICommand), typeof(MonitoringSettings), new PropertyMetadata(null));

        public ICommand ApplyCommand
        {
            get { return (ICommand)GetValue(ApplyCommandProperty); }
            set { SetValue(ApplyCommandProperty, value); }
        }

        /// <summary>
        /// Starts true and turns false only when the address callback catches an exception while
        /// parsing.
        /// </summary>
        public static readonly DependencyProperty MonitoringAddressCorrectProperty =
            DependencyProperty.Register("MonitoringAddressCorrect", typeof(bool), typeof(MonitoringSettings),
                new PropertyMetadata(true));

        public bool MonitoringAddressCorrect
        {
            get { return (bool)GetValue(MonitoringAddressCorrectProperty); }
            set { SetValue(MonitoringAddressCorrectProperty, value); }
        }

        public static readonly DependencyProperty PasswordProperty = DependencyProperty.Register(
            "Password", typeof(string), typeof(MonitoringSettings), new PropertyMetadata(string.Empty));

        public string Password
        {
            get { return (string)GetValue(PasswordProperty); }
            set { SetValue(PasswordProperty, value); }
        }

        /// <summary>
        /// The change callback runs only when the value actually differs, so assigning a URL equal
        /// to the default "localHost:8889" does not trigger parsing.
        /// </summary>
        public static readonly DependencyProperty MonitoringAddressProperty =
            DependencyProperty.Register("MonitoringAddress", typeof(string), typeof(MonitoringSettings),
                new PropertyMetadata("localHost:8889", PropertyChangedCallback));

        /// <summary>
        /// Splits the new text into host and port, with 8889 passed as the second argument of the
        /// port lookup, and rebuilds it as a TCP URL in the shared MonitoringInfo. Any exception
        /// from parsing leaves MonitoringUrl unchanged and only clears MonitoringAddressCorrect.
        /// </summary>
        private static void PropertyChangedCallback(DependencyObject e, DependencyPropertyChangedEventArgs args)
        {
            string url = (string)args.NewValue;

            var settings = e as MonitoringSettings;

            // Guards against the callback firing on an object of another type.
            if (settings == null) return;

            try
            {
                string host = UrlHelper.GetHostFromUrl(url);
                int port = UrlHelper.GetPortFromUrl(url, 8889);

                string newMonitoringUrl = GardalorUrlHelper.GetTcpUrl(host, port);
                settings._monitoringInfo.MonitoringUrl = newMonitoringUrl;
                settings.MonitoringAddressCorrect = true;
            }
            catch (Exception)
            {
                settings.MonitoringAddressCorrect = false;
            }
        }

        public string MonitoringAddress
        {
            get { return (string)GetValue(MonitoringAddressProperty); }
            set { SetValue(MonitoringAddressProperty, value); }
        }

        /// <summary>
        /// The caller's object, edited in place; checkbox clicks change its server list before
        /// Apply is pressed.
        /// </summary>
        private readonly MonitoringInfo _monitoringInfo;

        public MonitoringInfo MonitoringInfo => _monitoringInfo;

        /// <summary>
        /// Серверы которые можно добавить в мониторинг
        /// </summary>
        private readonly ObservableCollection<ServerForMonitoring> _serversToMonitoring = new ObservableCollection<ServerForMonitoring>();

        public MonitoringSettings(MonitoringInfo monitoringInfo, List<SecServer> servers)
        {
            // Assigned before MonitoringAddress is set below, because the address callback writes
            // into _monitoringInfo.
            _monitoringInfo = monitoringInfo;
            InitializeComponent();
            Password = _monitoringInfo.MonitoringPass;
            MonitoringAddress = _monitoringInfo.MonitoringUrl;
            LbMonitorningChannels.ItemsSource = _serversToMonitoring;
            int pushInterval = _monitoringInfo.MonitoringPushIntervalMs;

            ApplyCommand = new RelayCommand(ApplySettings);

            // Selects the combo item whose Tag string equals the stored interval; for example,
            // 5000 matches only a Tag of "5000".
            foreach (ComboBoxItem item in ComboBoxPushInterval.Items)
            {
                if ((string) item.Tag == pushInterval.ToString())
                    item.IsSelected = true;
            }
            // No matching Tag falls back to the first item, so ApplySettings always finds a
            // selected item.
            if (ComboBoxPushInterval.SelectedItem == null)
                ComboBoxPushInterval.SelectedItem = ComboBoxPushInterval.Items[0];

            //Проверяем все серверы на наличие в списке мониторинга и соответственно отмечаем
            int countIncludedServers = 0;
            foreach (SecServer server in servers)
            {
                // Counts servers already in the monitoring list so the select-all row can start
                // checked only when all of them are.
                if (monitoringInfo.ServerForMonitoring.Any(a => a == server.Id)) countIncludedServers++;
                _serversToMonitoring.Add(new ServerForMonitoring
                {
                    ServerId = server.Id,
                    ServerName = server.Name,
                    ServerUrl = $"     [{server.GetServerUrl()}]",
                    UsedForMonitoring = monitoringInfo.ServerForMonitoring.Any(a => a == server.Id)
                });
            }

            // With three servers or fewer, no select-all row is added; with four or more, it is
            // inserted at index 0.
            if (_serversToMonitoring.Count < 4)
                return;

            _serversToMonitoring.Insert(0, new ServerForMonitoring()
            {
                ServerId = Guid.Empty,
                ServerName = "",
                ServerUrl = MonitoringStrings.CheckUnckeckAll,
                UsedForMonitoring = countIncludedServers == servers.Count
            });
        }

        /// <summary>
        /// Overwrites MonitoringUrl with the raw address text, replacing the TCP URL the callback
        /// stored. It then rebuilds the server list from the checked rows and parses the interval
        /// Tag, which must be an integer string or int.Parse throws. Setting DialogResult to true
        /// closes the modal window.
        /// </summary>
        private void ApplySettings(object o)
        {
            _monitoringInfo.MonitoringPass = Password;
            _monitoringInfo.MonitoringUrl = MonitoringAddress;
            _monitoringInfo.ServerForMonitoring.Clear();
            foreach (var server in _serversToMonitoring.Where(a => a.UsedForMonitoring).ToList())
            {
                // The select-all row carries Guid.Empty and is skipped, so only real server ids
                // are saved.
                if (server.ServerId == Guid.Empty)
                    continue;
                _monitoringInfo.ServerForMonitoring.Add(server.ServerId);
            }
            var pushInterval = (string)((ComboBoxItem)ComboBoxPushInterval.SelectedItem).Tag;
            _monitoringInfo.MonitoringPushIntervalMs = int.Parse(pushInterval);
            this.DialogResult = true;
        }

        /// <summary>
        /// Shared Click handler for every row checkbox; the clicked row is found through the
        /// checkbox's DataContext.
        /// </summary>
        private void CheckMonitoring(object sender, RoutedEventArgs e)
        {
            var checkBox = sender as CheckBox;

            if (checkBox == null)
                return;

            // A real server row only rebuilds the id list from the rows that are currently
            // checked.
            if (((ServerForMonitoring)checkBox.DataContext).ServerId != Guid.Empty)
            {
                var checkedServers = _serversToMonitoring.Where(a => a.UsedForMonitoring).ToList();
                _monitoringInfo.ServerForMonitoring.Clear();
                //Если отмечается чекбокс конкретного сервера - добавляем его в список отмеченных для мониторинга на предварительном окне
                foreach (var server in checkedServers)
                {
                    _monitoringInfo.ServerForMonitoring.Add(server.ServerId);
                }
            }
            else //Если отмечается чекбокс всех серверов - список пересоздаем, добавляя все отмеченные элементы
            {
                // The select-all row copies its own checked state onto every row, itself included,
                // before the id list is rebuilt.
                if (checkBox.IsChecked == true)
                {
                    foreach (var ser in _serversToMonitoring)
                    {
                        ser.UsedForMonitoring = true;
                    }
                }
                else
                {
                    foreach (var ser in _serversToMonitoring)
                    {
                        ser.UsedForMonitoring = false;
                    }
                }

                var checkedServers = _serversToMonitoring.Where(a => a.UsedForMonitoring).ToList();
                _monitoringInfo.ServerForMonitoring.Clear();
                foreach (var server in checkedServers)
                {
                    _monitoringInfo.ServerForMonitoring.Add(server.ServerId);
                }
            }
        }

        /// <summary>
        /// Loads the email settings using the address and password currently typed in, not the
        /// saved ones. The window opens only if loading succeeds. Any exception is logged instead
        /// of being shown.
        /// </summary>
        private async void ConfigureMonitoringEmail_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                var view = new MonitoringEmailSettingsView
                {
                };
                var vm = new MonitoringEmailSettingsVm(MonitoringAddress, Password);
                // Subscribed before Load so errors raised while loading are routed to the view.
                vm.ErrorHappend += view.ShowMessage;
                var load = await vm.Load();

                if (!load)
                {
                    McMessageBox.Show(this, MonitoringStrings.ErrorGetEmailSettings);
                    return;
                }

                // The DataContext is set only after a successful load, so the view never binds to
                // an unloaded view model.
                view.DataContext = vm;

                var win = new McStyledWindow
                {
                    SizeToContent = SizeToContent.WidthAndHeight,
                    ResizeMode = ResizeMode.NoResize,
                    WindowStartupLocation = WindowStartupLocation.CenterScreen,
                    Content = view,
                    Title = MonitoringStrings.EmailSettingsWindowHeader,
                    Owner = GUIcommon.FindActiveWindow()
                };
                // The window closes when the view model raises its ApplySettings event.
                vm.ApplySettings += win.Close;
                win.ShowDialog();
            }
            catch (Exception exception)
            {
                exception.LogException("Ошибка при открытии окна настроек email мониторинга");
            }
        }

        /// <summary>
        /// Treats a successful Load of a fresh view model, built from the unsaved address and
        /// password, as a working connection.
        /// </summary>
        private async void TestConnection_OnClick(object sender, RoutedEventArgs e)
        {
            var vm = new MonitoringEmailSettingsVm(MonitoringAddress, Password);
            var result = await vm.Load();
            string message = result
                ? MonitoringStrings.CheckConnectionSuccessMessage
                : MonitoringStrings.CheckConnectionFailureMessage;
            McMessageBox.Show(this, message, MonitoringStrings.CheckConnectionTitle);
        }
    }

    /// <summary>
    /// Tree node holding channels, child groups and a parent link; only IsExpanded and IsSelected
    /// raise change notifications.
    /// </summary>
    class Group : INotifyPropertyChanged
    {
        public Guid Id;
        private string name;
        public string Name
        {
            get { return name; }
            // Raises no PropertyChanged, so later renames do not refresh bound views.
            set { name = value; }
        }
        public List<Channel> Channels = new List<Channel>();
        public List<Group> ChildGroups = new List<Group>();
        public Group Parent;
        private bool isExpanded;
        public bool IsExpanded
        {
            get { return isExpanded; }
            set
            {
                isExpanded = value;
                OnPropertyChanged("IsExpanded");
            }
        }

        private bool isSelected;
        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                isSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string prop)
        {
            // The handler is copied to a local first, so an unsubscribe between the null check and
            // the call cannot cause a null invocation.
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(prop));
        }
    }
}
