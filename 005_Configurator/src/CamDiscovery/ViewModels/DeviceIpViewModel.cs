/*
 * Wraps one discovered device as a row for address editing. Current address, link-local address,
 * vendor and model are read live from the wrapped CallevelGorizontDevInfo. Login and password
 * write through to it. Selection, DHCP mode and the new address, mask and gateway are kept by the
 * base class's property store, apart from the device record.
 */
using GUISDK.Helpers;
using System;

namespace Configurator.CamDiscovery.ViewModels
{
    internal class DeviceIpViewModel : BaseViewModel
    {
        public DeviceIpViewModel(Guid deviceId, DiscoveryProcessing.CallevelGorizontDevInfo devInfo)
        {
            DeviceId = deviceId;
            DevInfo = devInfo;
            // NewAddress starts as the current address; editing it later leaves DevInfo.Address
            // unchanged.
            NewAddress = devInfo.Address;
        }

        public Guid DeviceId { get; private set; }

        public DiscoveryProcessing.CallevelGorizontDevInfo DevInfo { get; }

        public bool IsSelected
        {
            get { return NotifyPropertyGet(() => IsSelected); }
            set { NotifyPropertySet(() => IsSelected, value); }
        }

        public bool IsDHCPMode
        {
            get { return NotifyPropertyGet(() => IsDHCPMode); }
            set { NotifyPropertySet(() => IsDHCPMode, value); }
        }

        public string CurrentAddress
        {
            // Read on each access, so it reflects later changes to DevInfo.Address, though no
            // change notification is raised here for them.
            get { return DevInfo.Address; }
        }

        public string LinkLocalAddress
        {
            get { return DevInfo.LinkLocalAddress; }
        }

        public string NewAddress
        {
            get { return NotifyPropertyGet(() => NewAddress); }
            set { NotifyPropertySet(() => NewAddress, value); }
        }

        public string NewMask
        {
            get { return NotifyPropertyGet(() => NewMask); }
            set { NotifyPropertySet(() => NewMask, value); }
        }

        public string NewGateway
        {
            get { return NotifyPropertyGet(() => NewGateway); }
            set { NotifyPropertySet(() => NewGateway, value); }
        }

        public string Vendor
        {
            get { return DevInfo.DefinedBrand; }
        }

        public string Model
        {
            get { return DevInfo.DefinedModel; }
        }

        public string Login
        {
            get { return DevInfo.Login; }
            // Writes go straight into DevInfo, which raises its own PropertyChanged; this view
            // model raises nothing for Login or Password.
            set { DevInfo.Login = value; }
        }

        public string Password
        {
            get { return DevInfo.Password; }
            set { DevInfo.Password = value; }
        }
    }
}
