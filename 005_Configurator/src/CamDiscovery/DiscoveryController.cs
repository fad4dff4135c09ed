using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Gardalor;
using Gardalor.Config;
using Gardalor.GUI;
using Configurator.CamDiscovery.DiscoveryProcessing;
using Configurator.CamDiscovery.Models;
using Configurator.CamDiscovery.ViewModels;
using Configurator.CamDiscovery.Views;
using GUISDK.Controls;

namespace Configurator.CamDiscovery
{
    /// <summary>
    /// The camera discovery screen's logic (CamDiscoveryViewer's DataContext): runs the discovery, lists the
    /// cameras it presents (one row per address, a later presentation of an address replaces the row; cameras
    /// already in the configuration are marked), adds the selected ones as channels, and changes the addresses of
    /// cameras through DevicesIpChangerView.
    /// </summary>
    internal class DiscoveryController : INotifyPropertyChanged
    {
        private readonly CamDiscoveryViewer _viewer;
        private readonly ChannelsConfig _channelsConfig;
        private readonly DiscoveryManager _discoveryManager;
        private bool _allFoundDevicesWereSelected;

        public event EventHandler AdjustableDeviceFound;
        public event PropertyChangedEventHandler PropertyChanged;

        public DiscoveryController(CamDiscoveryViewer viewer, ChannelsConfig channelsConfig)
            : this(channelsConfig)
        {
            _viewer = viewer;
            _discoveryManager = new DiscoveryManager();
            _discoveryManager.CallevelGorizontDevicePresented += (s, e) => GUIcommon.InvokeIfRequired(() => PresentDevice(e.McDevInfo));
            _discoveryManager.StartDiscovery();
        }

        internal DiscoveryController(ChannelsConfig channelsConfig)
        {
            _channelsConfig = channelsConfig;
            MelneDorDeviceList = new ObservableCollection<CallevelGorizontDevInfo>();
        }

        public ObservableCollection<CallevelGorizontDevInfo> MelneDorDeviceList { get; private set; }

        public bool AllFoundDevicesWereSelected
        {
            get { return _allFoundDevicesWereSelected; }
            set
            {
                _allFoundDevicesWereSelected = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(AllFoundDevicesWereSelected)));
            }
        }

        internal void PresentDevice(CallevelGorizontDevInfo device)
        {
            device.ExistsInConfig = _channelsConfig != null && _channelsConfig.SecChannels.Any(channel => IsSameAddress(channel.Ip, device.Address));
            var index = MelneDorDeviceList.ToList().FindIndex(d => IsSameAddress(d.Address, device.Address));
            if (index >= 0)
                MelneDorDeviceList[index] = device;
            else
                MelneDorDeviceList.Add(device);
            if (device.AnotherSubnet)
                AdjustableDeviceFound?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>The channels of the selected cameras that are not in the configuration yet.</summary>
        internal List<SecChannel> CreateChannelsOfSelectedDevices()
        {
            var manager = ClientManager.GetInstance();
            var channels = new List<SecChannel>();
            foreach (var device in MelneDorDeviceList.Where(d => d.Selected && !d.ExistsInConfig))
            {
                List<Guid> brandDevices;
                var devTypeId = manager.DevicesByBrand.TryGetValue(device.DefinedBrand ?? string.Empty, out brandDevices)
                    ? brandDevices.FirstOrDefault(id => manager.ProductNames[id] == device.DefinedModel)
                    : Guid.Empty;
                channels.Add(new SecChannel
                {
                    Id = Guid.NewGuid(),
                    Name = string.Format("{0} {1} ({2})", device.DefinedBrand, device.DefinedModel, device.Address),
                    DevTypeId = devTypeId,
                    Ip = device.Address,
                    Login = device.Login,
                    Password = device.Password,
                });
            }
            return channels;
        }

        public void AddDevicesToConfig(bool autoAdjusting)
        {
            if (autoAdjusting)
                ChangeAddresses(MelneDorDeviceList.Where(d => d.Selected && d.AnotherSubnet).ToList());
            var channels = CreateChannelsOfSelectedDevices();
            if (channels.Count == 0)
                return;
            _viewer.CreateChannels?.Invoke(channels);
            foreach (var device in MelneDorDeviceList.Where(d => d.Selected))
                device.ExistsInConfig = true;
        }

        public void AdjustIpAddresses()
        {
            var selected = MelneDorDeviceList.Where(d => d.Selected).ToList();
            ChangeAddresses(selected.Count > 0 ? selected : MelneDorDeviceList.ToList());
        }

        private void ChangeAddresses(List<CallevelGorizontDevInfo> devices)
        {
            if (devices.Count == 0)
                return;
            var viewModel = new DevicesIpChangerViewModel();
            viewModel.FillDeviceList(devices);
            var window = new McStyledWindow
            {
                Owner = Window.GetWindow(_viewer),
                SizeToContent = SizeToContent.WidthAndHeight,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                Content = new DevicesIpChangerView { DataContext = viewModel },
            };
            viewModel.ChangeAdresses += async (s, e) =>
            {
                var statuses = await Task.Run(() => new DevicesIpChangerModel().SetIpAdresses(e.Value));
                foreach (var pair in statuses.Where(p => p.Value == IpChangeStatus.Done))
                {
                    pair.Key.DevInfo.Address = pair.Key.NewAddress;
                    pair.Key.DevInfo.AnotherSubnet = false;
                }
                var failed = statuses.Where(p => p.Value != IpChangeStatus.Done).Select(p => p.Key.CurrentAddress + ": " + p.Value).ToList();
                if (failed.Count > 0)
                    McMessageBox.Show(window, string.Join(Environment.NewLine, failed), string.Empty, McMessageBoxButton.OK, MessageBoxType.Error);
                else
                    window.Close();
            };
            viewModel.GroupIpChanging += (s, e) => ChangeAddressesOfGroup(viewModel, window);
            window.ShowDialog();
        }

        private static void ChangeAddressesOfGroup(DevicesIpChangerViewModel changer, Window owner)
        {
            var selected = changer.DeviceList.Where(d => d.IsSelected).ToList();
            var groupViewModel = new DeviceIpGroupChangerViewModel(selected.Count > 1);
            var window = new McStyledWindow
            {
                Owner = owner,
                SizeToContent = SizeToContent.WidthAndHeight,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                Content = new DevicesIpGroupChangerView { DataContext = groupViewModel },
            };
            groupViewModel.ChangeAddresses += (s, e) =>
            {
                ApplyConfiguration(selected, e.Value);
                window.Close();
            };
            window.ShowDialog();
        }

        /// <summary>Gives the devices their new addresses: DHCP, or one after another from the start address.</summary>
        internal static void ApplyConfiguration(IList<DeviceIpViewModel> devices, IpChangeConfiguration configuration)
        {
            var next = configuration.IsDHCPMode ? 0 : IpHelper.ConvertIpToInt(System.Net.IPAddress.Parse(configuration.StartAddress));
            foreach (var device in devices)
            {
                device.IsDHCPMode = configuration.IsDHCPMode;
                if (configuration.IsDHCPMode)
                    continue;
                device.NewAddress = IpHelper.ConvertIntToIp(next++).ToString();
                device.NewMask = configuration.SubNetMask;
                device.NewGateway = configuration.GatewayAddress;
            }
        }

        private static bool IsSameAddress(string first, string second)
        {
            return !string.IsNullOrEmpty(first) && string.Equals(first.Trim(), (second ?? string.Empty).Trim(), StringComparison.OrdinalIgnoreCase);
        }

        public void Close()
        {
            _discoveryManager?.StopDiscovery();
        }
    }
}
