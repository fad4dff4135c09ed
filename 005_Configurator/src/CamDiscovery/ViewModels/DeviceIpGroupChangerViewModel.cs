/*
 * Backs a dialog that chooses new addressing for devices: DHCP, one static address, or a static
 * range with mask and gateway. Defaults come from the field initializers, and the constructor then
 * tries to replace them with values derived from the first operational network adapter. Apply
 * builds an IpChangeConfiguration, raises ChangeAddresses and closes the window passed as the
 * command parameter. Close only closes that window.
 */
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Windows;
using System.Windows.Input;
using Gardalor;
using Gardalor.GUI;
using GUISDK.Helpers;

namespace Configurator.CamDiscovery.ViewModels
{
    internal class DeviceIpGroupChangerViewModel : BaseViewModel
    {
        private bool _isDHCPMode;
        /// <summary>
        /// Both command fields are created on first read and then reused.
        /// </summary>
        private ICommand _applyCommad;
        private ICommand _closeCommad;

        public bool IsDHCPMode
        {
            get { return _isDHCPMode; }
            set 
            {
                _isDHCPMode = value;
                OnPropertyChanged("IsDHCPMode");
            }
        }

        /// <summary>
        /// Starts true from the default-values region; Apply never reads it and decides DHCP on
        /// IsDHCPMode alone.
        /// </summary>
        public bool IsManualMode
        {
            get { return _isManualMode; }
            set
            {
                _isManualMode = value;
                OnPropertyChanged("IsManualMode");
            }
        }

        public bool IsSeveralAddresses
        {
            get { return _isSeveralAddresses; }
            set
            {
                _isSeveralAddresses = value;
                OnPropertyChanged("IsSeveralAddresses");
            }
        }

        public string StartAddress
        {
            get { return _startAddress; }
            set
            {
                _startAddress = value;
                OnPropertyChanged("StartAddress");
            }
        }

        public string EndAddress
        {
            get { return _endAddress; }
            set
            {
                _endAddress = value;
                OnPropertyChanged("EndAddress");
            }
        }

        public string Mask
        {
            get { return _mask; }
            set
            {
                _mask = value;
                OnPropertyChanged("Mask");
            }
        }

        public string Gateway
        {
            get { return _gateway; }
            set
            {
                _gateway = value;
                OnPropertyChanged("Gateway");
            }
        }

        public ICommand ApplyCommand
        {
            get { return _applyCommad ?? (_applyCommad = new RelayCommand(OnApplyCommandClick)); }

        }

        /// <summary>
        /// The command parameter must be the dialog's Window, or the cast throws.
        /// </summary>
        private void OnApplyCommandClick(object o)
        {
            var window = (Window) o;
            // With no subscriber nothing is built, but the window still closes.
            if (ChangeAddresses != null)
            {
                IpChangeConfiguration ipChangeConfiguration;
                if (IsDHCPMode)
                {
                    ipChangeConfiguration = new IpChangeConfiguration();
                }
                else
                {
                    // Both addresses are parsed even when only the start is used, so each must be
                    // valid. Otherwise IPAddress.Parse throws FormatException before Close and the
                    // window stays open.
                    uint firstUint = IpHelper.ConvertIpToInt(IPAddress.Parse(_startAddress));
                    uint secondUint = IpHelper.ConvertIpToInt(IPAddress.Parse(_endAddress));
                    if (IsSeveralAddresses)
                    {
                        string startSeveralAddress;
                        string finishSeveralAddress;
                        if (firstUint > secondUint)
                        {
                            startSeveralAddress = _endAddress;
                            finishSeveralAddress = _startAddress;
                        }
                        else
                        {
                            startSeveralAddress = _startAddress;
                            finishSeveralAddress = _endAddress;                        }
                        ipChangeConfiguration = new IpChangeConfiguration(startSeveralAddress, finishSeveralAddress, _mask, _gateway);
                    }
                    else
                    {
                        string startSeveralAddress = _startAddress;
                        ipChangeConfiguration = new IpChangeConfiguration(startSeveralAddress, _mask, _gateway);
                    }
                }
                ChangeAddresses(this, new EventArg<IpChangeConfiguration>(ipChangeConfiguration));
            }
            window.Close();
        }


        public ICommand CloseCommand
        {
            get { return _closeCommad ?? (_closeCommad = new RelayCommand(o => ((Window) o).Close())); }
        }

        public event System.EventHandler<Gardalor.EventArg<IpChangeConfiguration>> ChangeAddresses;


        #region DefaulValues

        private bool _isManualMode = true;
        private bool _isSeveralAddresses;
        private string _startAddress = "192.168.137.30";
        private string _endAddress = "192.168.137.240";
        private string _mask = "255.255.255.0";
        private string _gateway = "192.168.137.1";
        
        #endregion




        /// <summary>
        /// Writes the backing fields directly, so no PropertyChanged is raised for the address
        /// fields. On each exit path (no adapter, a match found, or an exception), the values not
        /// overwritten keep their defaults.
        /// </summary>
        public DeviceIpGroupChangerViewModel(bool isSeveralAddresses)
        {
            IsSeveralAddresses = isSeveralAddresses;
            try
            {
                // If no adapter is Up, the defaults stay.
                var activeAdapter = NetworkInterface.GetAllNetworkInterfaces()
                    .FirstOrDefault(x => x.OperationalStatus == OperationalStatus.Up);
                if (activeAdapter == null) return;

                IPInterfaceProperties adapterProperties = activeAdapter.GetIPProperties();
                // Takes the first gateway that is IPv4 and neither None nor Any.
                GatewayIPAddressInformation activeGateway = adapterProperties.GatewayAddresses.FirstOrDefault(x =>
                    !x.Address.Equals(IPAddress.None) && !x.Address.Equals(IPAddress.Any) &&
                    x.Address.AddressFamily != AddressFamily.InterNetworkV6 && x.Address != null);
                if (activeGateway != null && !activeGateway.Address.Equals(IPAddress.Any) &&
                    !activeGateway.Address.Equals(IPAddress.None))
                {
                    // Picks the IPv4 address whose network part equals the gateway's under that
                    // address's own mask, so the range is built on the gateway's subnet.
                    UnicastIPAddressInformation adapterAddress =
                        adapterProperties.UnicastAddresses.FirstOrDefault(x =>
                            x.Address.AddressFamily == AddressFamily.InterNetwork &&
                            (IpHelper.ConvertIpToInt(x.Address) & IpHelper.ConvertIpToInt(x.IPv4Mask))
                            == (IpHelper.ConvertIpToInt(activeGateway.Address) & IpHelper.ConvertIpToInt(x.IPv4Mask)));

                    if (adapterAddress != null)
                    {
                        uint networkFirstPart = IpHelper.ConvertIpToInt(adapterAddress.Address)
                                                & IpHelper.ConvertIpToInt(adapterAddress.IPv4Mask);
                        _startAddress = IpHelper.ConvertIntToIp(networkFirstPart + 30).ToString();
                        _endAddress = IpHelper.ConvertIntToIp(networkFirstPart + 240).ToString();
                        _gateway = activeGateway.Address.ToString();
                        _mask = adapterAddress.IPv4Mask.ToString();
                        return;
                    }
                }
                
                // Used when there is no usable gateway or no address on its subnet: the first
                // DNS-eligible IPv4 address, not None or Any.
                UnicastIPAddressInformation unicastIPAddress = adapterProperties.UnicastAddresses.FirstOrDefault(x =>
                    x.Address != null &&
                    !x.Address.Equals(IPAddress.None) && !x.Address.Equals(IPAddress.Any) &&
                    x.Address.AddressFamily != AddressFamily.InterNetworkV6 && x.IsDnsEligible);
                if (unicastIPAddress != null)
                {
                    
                    uint networkFirstPart1 = IpHelper.ConvertIpToInt(unicastIPAddress.Address)
                                             & IpHelper.ConvertIpToInt(unicastIPAddress.IPv4Mask);
                    _startAddress = IpHelper.ConvertIntToIp(networkFirstPart1 + 30).ToString();
                    _endAddress = IpHelper.ConvertIntToIp(networkFirstPart1 + 240).ToString();
                    _gateway = IpHelper.ConvertIntToIp(networkFirstPart1 + 1).ToString();
                    _mask = unicastIPAddress.IPv4Mask.ToString();
                    return;
                }
            }
            catch (System.Exception e)
            {
                // Any failure while reading adapters is only logged.
                Logger.LogException(e, "Не удалось получить сетевой адаптер и его адреса");
            }
        }
    }
}
