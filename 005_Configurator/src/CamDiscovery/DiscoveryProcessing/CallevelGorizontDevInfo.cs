/*
 * Holds one discovered device as an editable, bindable record: its address, credentials, ports,
 * ONVIF details, and a brand and model picked from a catalogue built from IdGuidReference. The
 * converting constructor copies a PresentationDeviceInformation, builds the brand-to-models
 * dictionary, then chooses brand and model according to the verification type. Setters with
 * hand-written bodies raise PropertyChanged under their own name; the auto-properties (ports,
 * ONVIF port and path, extra parameters, verification type) do not. The DefinedBrand setter also
 * replaces CurrentModels and DefinedModel, so a brand must be set before its model. CompareTo
 * gives the display order by config membership, identification and brand name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Gardalor.GUI;
using Gardalor.IpDevices.Discovery;
using Gardalor.RealTimeFrameProviding;

namespace Configurator.CamDiscovery.DiscoveryProcessing
{
    public class CallevelGorizontDevInfo : IComparable<CallevelGorizontDevInfo>, System.ComponentModel.INotifyPropertyChanged
    {
        private bool _existsInConfig;

        public bool ExistsInConfig
        {
            get { return _existsInConfig; }
            set
            {
                _existsInConfig = value;
                NotifyPropertyChanged("ExistsInConfig");
            }
        }


        private bool _toConfig;

        public bool Selected
        {
            get { return _toConfig; }
            set
            {
                _toConfig = value;
                NotifyPropertyChanged("Selected");
            }
        }

        private bool _anotherSubnet;

        public bool AnotherSubnet
        {
            get { return _anotherSubnet; }
            set
            {
                _anotherSubnet = value;
                NotifyPropertyChanged("AnotherSubnet");
            }
        }

        private string _address;

        /// <summary>
        /// The setter trims surrounding whitespace, so assigning null throws NullReferenceException
        /// from Trim.
        /// </summary>
        public string Address
        {
            get { return _address; }
            set
            {
                _address = value.Trim();
                NotifyPropertyChanged("Address");
            }
        }

        private string _password;

        public string Password
        {
            get { return _password; }
            set
            {
                _password = value;
                NotifyPropertyChanged("Password");
            }
        }

        private string _login;

        public string Login
        {
            get { return _login; }
            set
            {
                _login = value;
                NotifyPropertyChanged("Login");
            }
        }

        private string _definedBrand;

        /// <summary>
        /// When the brand is a key in BrandModelDict, CurrentModels becomes that brand's list and
        /// DefinedModel its first entry. Example: a brand whose sorted list is [A10, B20] leaves
        /// DefinedModel A10. An unknown brand is replaced by the unknown label and its one-entry
        /// list. BrandModelDict must already be filled, and a null brand makes TryGetValue throw.
        /// </summary>
        public string DefinedBrand
        {
            get { return _definedBrand; }
            set
            {
                _definedBrand = value;
                List<string> currentModels;
                if (BrandModelDict.TryGetValue(_definedBrand, out currentModels))
                {
                    CurrentModels = currentModels;
                    DefinedModel = currentModels[0];
                }
                else
                {
                    _definedBrand = Localization.Strings.Configurator.CamDiscovery.CamDiscoveryViewer.UnknownBrandAndModel;
                    CurrentModels = BrandModelDict[Localization.Strings.Configurator.CamDiscovery.CamDiscoveryViewer.UnknownBrandAndModel];
                    DefinedModel = CurrentModels[0];
                }
                // The brand notification comes last, after CurrentModels and DefinedModel have
                // already announced their new values.
                NotifyPropertyChanged("DefinedBrand");
            }
        }

        private string _definedModel;

        public string DefinedModel
        {
            get { return _definedModel; }
            set
            {
                _definedModel = value;
                NotifyPropertyChanged("DefinedModel");
            }
        }

        private bool _supportsOnvif;

        public bool SupportsOnvif
        {
            get { return _supportsOnvif; }
            set
            {
                _supportsOnvif = value;
                NotifyPropertyChanged("SupportsOnvif");
            }
        }

        private List<string> _currentModels;

        /// <summary>
        /// After the DefinedBrand setter runs, this holds the dictionary's own list, not a copy, so
        /// changes to it also show up in BrandModelDict.
        /// </summary>
        public List<string> CurrentModels
        {
            get { return _currentModels; }
            set
            {
                _currentModels = value;
                NotifyPropertyChanged("CurrentModels");
            }
        }

        private Dictionary<string, List<string>> _brandModelDict;

        public Dictionary<string, List<string>> BrandModelDict
        {
            get { return _brandModelDict; }
            set
            {
                _brandModelDict = value;
                NotifyPropertyChanged("BrandModelDict");
            }
        }

        public VerificationType DeviceVerificationType { get; set; }

        /// <summary>
        /// Keyed by each port's DefaultValue, as built by ConvertDiscoveryPortsToSecChannel; it
        /// stays null when the source had no port map.
        /// </summary>
        public Dictionary<int, ExternalNetworkPortInfo> Ports { get; set; }

        public Dictionary<string, string> AdditionalParameters { get; set; }

        /// <summary>
        /// Stays 0 when the source lists no OnvifPort entry or that entry is null.
        /// </summary>
        public int OnvifPort { get; set; }

        public string OnvifMediaPath { get; set; }

        private string _linkLocalAddress;

        public string LinkLocalAddress 
        {
            get { return _linkLocalAddress; }
            set
            {
                _linkLocalAddress = value;
                NotifyPropertyChanged("LinkLocalAddress");
            }
        }

        /// <summary>
        /// A web port equal to this value adds no ":port" suffix to Address.
        /// </summary>
        private const int HttpPortDefault = 80;

        /// <summary>
        /// Leaves every field at its default, including a null BrandModelDict, so setting
        /// DefinedBrand on such an instance throws until BrandModelDict is assigned.
        /// </summary>
        public CallevelGorizontDevInfo()
        {
            
        }

        /// <summary>
        /// Any exception is logged and swallowed, so the caller still gets an object, with only the
        /// fields set before the failure filled in.
        /// </summary>
        public CallevelGorizontDevInfo(PresentationDeviceInformation verifiedDeviceInformation)
        {
            try
            {
                Address = Regex.Replace(verifiedDeviceInformation.IpAddress.Trim(), @"^(\w+://)", string.Empty);
                DiscoveryPort httpPort;
                if (verifiedDeviceInformation.Ports.TryGetValue("WebPort", out httpPort))
                {
                    if (httpPort != null && httpPort.Value != HttpPortDefault)
                    {
                        Address += string.Format(":{0}", httpPort.Value);
                    }
                }
                DiscoveryPort onvifPort;
                if (verifiedDeviceInformation.Ports != null)
                {
                    // ConvertDiscoveryPortsToSecChannel removes WebPort from the dictionary it is
                    // given, so it receives this copy and the source's port map keeps its entry.
                    Dictionary<string, DiscoveryPort> usedPorts =
                        verifiedDeviceInformation.Ports.ToDictionary(pair => pair.Key, pair => pair.Value);
                    Ports = ConvertDiscoveryPortsToSecChannel(usedPorts);
                }

                if (verifiedDeviceInformation.AuthenticationInformation != null)
                {
                    Login = verifiedDeviceInformation.AuthenticationInformation.UserName;
                    Password = verifiedDeviceInformation.AuthenticationInformation.Password;
                }

                AnotherSubnet = verifiedDeviceInformation.IsFromAnotherSubnet;


                if (verifiedDeviceInformation.AdditionalParameters != null)
                {
                    // ToDictionary makes a new dictionary, so later edits here do not reach the
                    // source's parameters.
                    AdditionalParameters = verifiedDeviceInformation.AdditionalParameters.ToDictionary(pair => pair.Key, pair => pair.Value);
                }

                LinkLocalAddress = verifiedDeviceInformation.LinkLocalAddress;

                SupportsOnvif = verifiedDeviceInformation.SupportsOnvif;
                if (verifiedDeviceInformation.Ports.TryGetValue("OnvifPort", out onvifPort))
                {
                    if (onvifPort != null)
                    {
                        OnvifPort = onvifPort.Value;
                    }
                }

                string onvifMediaPath;
                // AdditionalParameters is only set when the source had parameters; otherwise the
                // lookup is skipped.
                if (AdditionalParameters != null && AdditionalParameters.TryGetValue("OnvifMediaPath", out onvifMediaPath))
                {
                    // An empty or null path leaves OnvifMediaPath null.
                    if (!string.IsNullOrEmpty(onvifMediaPath))
                    {
                        OnvifMediaPath = onvifMediaPath;
                    }
                }


                DeviceVerificationType = verifiedDeviceInformation.VerificationType;

                ExistsInConfig = false;

                // A fresh dictionary is needed because InitBrandModelDict uses Add, which throws
                // on a key that is already present.
                BrandModelDict = new Dictionary<string, List<string>>();
                InitBrandModelDict();

                // The branches write the backing fields directly, bypassing the DefinedBrand
                // setter's reset to the first model and its notifications. A brand name missing
                // from BrandModelDict throws KeyNotFoundException, which the catch below logs.
                if (DeviceVerificationType == VerificationType.RtspRequestFailed)
                {
                    _definedBrand = Localization.Strings.Configurator.CamDiscovery.CamDiscoveryViewer.UnknownBrandAndModel;
                    _currentModels = BrandModelDict[DefinedBrand];
                    _definedModel = CurrentModels[0];
                }
                else if (DeviceVerificationType == VerificationType.QuequedRtspVerificator)
                {
                    _definedBrand = verifiedDeviceInformation.BrandName;
                    // A brand with several models can't be narrowed down, so the list and the
                    // model fall back to the unknown entry while the brand keeps its real name.
                    // Example: a brand with three models shows the unknown model; a brand with one
                    // model shows that model.
                    if (BrandModelDict[DefinedBrand].Count > 1)
                    {
                        _currentModels = BrandModelDict[Localization.Strings.Configurator.CamDiscovery.CamDiscoveryViewer.UnknownBrandAndModel];
                        _definedModel = Localization.Strings.Configurator.CamDiscovery.CamDiscoveryViewer.UnknownBrandAndModel;
                    }
                    else
                    {
                        _currentModels = BrandModelDict[DefinedBrand];
                        _definedModel = CurrentModels[0];
                    }
                }
                else
                {
                    _definedBrand = verifiedDeviceInformation.BrandName;
                    _currentModels = BrandModelDict[DefinedBrand];
                    // The model name comes straight from ConfigGuidModelMap by the device's model
                    // GUID; a GUID with no mapping throws and is logged.
                    _definedModel = IdGuidReference.Instance.ConfigGuidModelMap[verifiedDeviceInformation.ModelGuid];
                }

            }
            catch (Exception e)
            {
                Logger.LogException(e, "Исключение при создании CallevelGorizontDevInfo");
            }
        }


        /// <summary>
        /// Puts the unknown label first, mapped to a one-entry list of itself. Brands from
        /// ConfigGuidBrandMap are then added in BrandNameComparer order, each with its model GUIDs
        /// turned into names and sorted ordinally.
        /// </summary>
        private void InitBrandModelDict()
        {
            BrandModelDict.Add(Localization.Strings.Configurator.CamDiscovery.CamDiscoveryViewer.UnknownBrandAndModel, new List<string>() {Localization.Strings.Configurator.CamDiscovery.CamDiscoveryViewer.UnknownBrandAndModel});

            List<string> brandNames = IdGuidReference.Instance.ConfigGuidBrandMap.Keys.ToList();
            brandNames.Sort(new BrandNameComparer());
            foreach (string brand in brandNames)
            {
                BrandModelDict.Add(brand, new List<string>());
                foreach (Guid modelGuid in IdGuidReference.Instance.ConfigGuidBrandMap[brand])
                {
                    BrandModelDict[brand].Add(IdGuidReference.Instance.ConfigGuidModelMap[modelGuid]);
                }
                BrandModelDict[brand].Sort(string.CompareOrdinal);
            }
        }

        /// <summary>
        /// Drops the web port, which is handled through Address, then re-keys the rest by
        /// DefaultValue, each holding its actual Value and true. Example: DefaultValue 554 with
        /// Value 10554 becomes key 554 → (10554, true). Two entries with the same DefaultValue make
        /// ToDictionary throw ArgumentException. The dictionary passed in is modified.
        /// </summary>
        private Dictionary<int, ExternalNetworkPortInfo> ConvertDiscoveryPortsToSecChannel(Dictionary<string, DiscoveryPort> ports)
        {
            if (ports.ContainsKey("WebPort"))
            {
                ports.Remove("WebPort");
            }
            Dictionary<int, ExternalNetworkPortInfo> result = ports.ToDictionary(discoveryPort => discoveryPort.Value.DefaultValue,
                discoveryPort => new ExternalNetworkPortInfo(discoveryPort.Value.Value, true));
            return result;
        }


        public event EventHandler<Gardalor.EventArg<bool>> SelectionChanged;

        #region INotifyPropertyChanged

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Does nothing when no handler is attached.
        /// </summary>
        private void NotifyPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Devices not yet in the config come first, then known models before the unknown label,
        /// then known brands before unknown ones, then brand name ignoring case. Example: two
        /// unconfigured devices, one with a known model, sort with the known one first. Equal
        /// brands compare as 0 whatever their address; other must not be null.
        /// </summary>
        public int CompareTo(CallevelGorizontDevInfo other)
        {
            // XOR is true only when exactly one of the two devices is in the config; a configured
            // device returns 1 and so sorts later.
            if (ExistsInConfig ^ other.ExistsInConfig)
            {
                if (ExistsInConfig && !other.ExistsInConfig)
                {
                    return 1;
                }
                return -1;
            }


            string notIdenified = Localization.Strings.Configurator.CamDiscovery.CamDiscoveryViewer.UnknownBrandAndModel;
            if ((DefinedModel != notIdenified) ^ (other.DefinedModel != notIdenified))
            {
                if (DefinedModel != notIdenified)
                {
                    return -1;
                }

                return 1;
            }

            // Reached only when both models are known or both are unknown.
            if ((DefinedBrand != notIdenified) ^ (other.DefinedBrand != notIdenified))
            {
                if (DefinedBrand != notIdenified)
                {
                    return -1;
                }

                return 1;
            }


            return string.Compare(DefinedBrand, other.DefinedBrand, StringComparison.InvariantCultureIgnoreCase);
        }

        #endregion

    }
}
