/*
 * Hosts device discovery in a WPF control whose data context is a DiscoveryController, which this
 * code calls to add the chosen devices to the configuration or to adjust IP addresses. A
 * DispatcherTimer moves the progress bar forward every half second until it is full. The checkbox
 * handlers keep each device's selection in line with the group-select box and the controller's
 * AllFoundDevicesWereSelected flag. Closing the host window releases both the timer and the
 * controller.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;
using Gardalor.Config;
using Gardalor.GUI;
using Configurator.CamDiscovery.DiscoveryProcessing;
using GUISDK;
using GUISDK.Controls;
using Strings = Localization.Strings.Configurator.CamDiscovery.CamDiscoveryViewer;
using Brushes = System.Windows.Media.Brushes;
using GUISDK.Helpers;

namespace Configurator.CamDiscovery
{
    public partial class CamDiscoveryViewer
    {
        #region Constructors

        /// <summary>
        /// InitializeComponent must run first so that named controls such as spAutoAdjusting and
        /// pgBar exist before handlers touch them. Any exception is passed to ExceptionHandle
        /// rather than thrown, so the control can come back only partly set up.
        /// </summary>
        public CamDiscoveryViewer(CreateChannelsDelegate createChannelsDelParam, ChannelsConfig channelsConfig, Window wnd)
        {
            try
            {
                InitializeComponent();

                wndLink = wnd;
                // The timer and controller are released only from this Closing handler, so without
                // the subscription they would outlive the window.
                wndLink.Closing += WndLinkClosing;
                CreateChannels = createChannelsDelParam;

                dc = new DiscoveryController(this, channelsConfig);
                // The event may arrive off the UI thread, so enabling the auto-adjusting panel is
                // marshalled through InvokeIfRequired.
                dc.AdjustableDeviceFound += (s, a) => GUIcommon.InvokeIfRequired(() => spAutoAdjusting.IsEnabled = true);

                pgBarTimer = new DispatcherTimer();
                // The bar gains one unit per tick, so it fills in Maximum/2 seconds; a Maximum of
                // 60 takes 30 seconds.
                pgBarTimer.Interval = TimeSpan.FromMilliseconds(500);
                pgBarTimer.Tick += PgBarTimerTick;
                pgBarTimer.Start();

                DataContext = dc;
            }
            catch (Exception exc)
            {
                exc.ExceptionHandle("Исключение при создании UserConrol'a CamDiscoveryViewer");
            }
        }

        #endregion

        #region Events

        public CreateChannelsDelegate CreateChannels;

        private void WndLinkClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            FreeResources();
        }

        private void PgBarTimerTick(object sender, EventArgs e)
        {
            // When the bar reaches its maximum, the timer stops itself rather than running on.
            if (pgBar.Value < pgBar.Maximum)
            {
                pgBar.Value++;
            }
            else
            {
                pgBarTimer.Stop();
            }
        }

        private void AddDevices(object sender, RoutedEventArgs e)
        {
            // IsChecked is a bool?, so an indeterminate checkbox counts as unchecked.
            dc.AddDevicesToConfig(cbAutoAdjusting.IsChecked == true);
        }

        private void Exit(object sender, RoutedEventArgs e)
        {
            try
            {
                if (wndLink != null)
                {
                    wndLink.Close();
                }
            }
            catch (Exception ex)
            {
                ex.ExceptionHandle("Ошибка при закрытии CamDiscoveryViewer");
            }
        }

        #endregion

        #region Fields

        private readonly Window wndLink;
        private DiscoveryController dc;
        private DispatcherTimer pgBarTimer;

        #endregion

        #region Methods

        /// <summary>
        /// Each field is set to null after being stopped or closed, so a second call does nothing.
        /// </summary>
        private void FreeResources()
        {
            if (pgBarTimer != null)
            {
                pgBarTimer.Stop();
                pgBarTimer = null;
            }

            if (dc != null)
            {
                dc.Close();
                dc = null;
            }
        }

        private void HyperlinkClick(object sender, RoutedEventArgs e)
        {
            Util.OpenHyperlink((e.Source as Hyperlink).NavigateUri);
        }

        private void OnComboBoxDropped(object sender, EventArgs e)
        {
            if (sender != null && (sender as ComboBox).DataContext != null)
            {
                var devInfo = (sender as ComboBox).DataContext as CallevelGorizontDevInfo;
                // For a device whose model shows as unknown, opening the list swaps in the models
                // for its brand and preselects the first one, which requires that list to be
                // non-empty.
                if (devInfo.DefinedModel == Strings.UnknownBrandAndModel)
                {
                    devInfo.CurrentModels = devInfo.BrandModelDict[devInfo.DefinedBrand];
                    devInfo.DefinedModel = devInfo.CurrentModels[0];
                }
            }
        }

        #endregion

        private void DevSelectedClick(object sender, RoutedEventArgs e)
        {
            if (sender != null && (sender as CheckBox).DataContext != null)
            {
                var devInfo = (sender as CheckBox).DataContext as CallevelGorizontDevInfo;
                // A device on another subnet needs confirmation. Only OK keeps it selected; any
                // other result clears it.
                if (devInfo.AnotherSubnet && devInfo.Selected)
                {
                    var result = McMessageBox.Show(this, Strings.AnotherSubnetMessageBody, Strings.AnotherSubnetMessageTitle, McMessageBoxButton.OKCancel, MessageBoxType.SystemModal);
                    if (result != MessageBoxResult.OK)
                    {
                        devInfo.Selected = false;
                    }
                }

                // Unselecting any single device also clears the all-selected flag.
                if (!devInfo.Selected && dc.AllFoundDevicesWereSelected)
                {
                    dc.AllFoundDevicesWereSelected = false;
                }
            }
        }

        private void CbGroupSelectChecked(object sender, RoutedEventArgs e)
        {
            foreach (var melneDorDeviceInfo in dc.MelneDorDeviceList)
            {
                melneDorDeviceInfo.Selected = true;
            }
        }

        private void cbGroupSelect_Unchecked(object sender, RoutedEventArgs e)
        {
            // If any device is already unselected, each choice is left as it stands; only a fully
            // selected list is cleared.
            if (dc.MelneDorDeviceList.Any(d => !d.Selected))
            {
                return;
            }

            foreach (var melneDorDeviceInfo in dc.MelneDorDeviceList)
            {
                // Devices already in the configuration stay selected when the group box is
                // unchecked.
                if (!melneDorDeviceInfo.ExistsInConfig)
                {
                    melneDorDeviceInfo.Selected = false;
                }
            }
        }

        private void AdjustIp_Click(object sender, RoutedEventArgs e)
        {
            dc.AdjustIpAddresses();
        }
    }
}
