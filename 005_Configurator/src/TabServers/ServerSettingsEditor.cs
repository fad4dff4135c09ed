namespace Configurator.TabServers
{
    using System.CodeDom.Compiler;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.IO;
    using System.Net;
    using System.Text.RegularExpressions;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Markup;
    using System.Windows.Media;
    using System.Windows.Threading;
    using Configurator;
    using Gardalor;
    using Gardalor.Archiving;
    using Gardalor.Config;
    using Gardalor.ClientServer;
    using static Gardalor.ClientServer.CheckLogicDriveRequest;
    using static Gardalor.ClientServer.SetOrGetTimeRequest;
    using Gardalor.GUI;
    using GUISDK.Controls;
    using GUISDK.Themes;
    using Microsoft.Win32;
    using Gardalor.Util;
    using System;
    using System.Linq;
    using Configurator.Common;
    using GUISDK.Helpers;
    using Gardalor.ConfigProviding;
    using Gardalor.Common;
    // The configurator's feature flags (global), not the server's of Gardalor.ClientServer.
    using DisabledFeaturesInfo = global::DisabledFeaturesInfo;
    using ServerSettingsEditor_Strings = global::Localization.Strings.Configurator.ServerSettingsEditor;
    using ConfiguratorMain_Strings = global::Localization.Strings.Configurator.ConfiguratorMain;
    using Common_Strings = global::Localization.Strings.Common;

    public class ServerSettingsEditor : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(nameof(Text), typeof(string), typeof(ServerSettingsEditor), new PropertyMetadata(""));
        private ServerCredentials _credentials;
        private ServerSettings _serverSettings;
        private ServerSettings _serverSettingsCopy;
        private readonly CommonConfig _commonConfig;
        private readonly ServerHardwareInfoProvider _serverHardwareInfoProvider;
        private readonly List<ArchiveDriveInfo> _adiList;
        private List<NetworkAdapterInfo> _adaptersList;
        private List<DriveHardware> _diveHardwaresList;
        private readonly List<ArchiveDriveDataSource> _adSrcDrives = new List<ArchiveDriveDataSource>();
        private readonly System.Collections.ObjectModel.ObservableCollection<ArchiveDriveDataSource> _adSrcList;
        private System.Collections.ObjectModel.ObservableCollection<DrivePartition> _partitionsList;
        private DispatcherTimer _checkTimeTimer;
        private McTimeStatus _startMcTime;
        private DateTime _startUtcNow;
        private readonly AuthInfo _authInfo;
        internal GUISDK.TabControlEx Tabs;
        internal System.Windows.Controls.TabItem ArchiveOptionsTab;
        internal System.Windows.Controls.DataGrid LvDrives;
        internal System.Windows.Controls.TextBlock lvDrivesErrorsTxt;
        internal System.Windows.Controls.TextBlock lvDrivesFixErrorInfoTxt;
        internal System.Windows.Controls.Button bEditNetworkDriveSettings;
        internal System.Windows.Controls.TabItem TabNetworkSettings;
        internal System.Windows.Controls.StackPanel pnSslPortSettings;
        internal System.Windows.Controls.TextBlock tbSslPort;
        internal System.Windows.Controls.CheckBox cbPortOpeningEnabled;
        internal System.Windows.Controls.CheckBox cbUpnpEnabled;
        internal System.Windows.Controls.CheckBox cbRTSPEnabled;
        internal Gardalor.GUI.FilteredTextBox tbRtspPort;
        internal System.Windows.Controls.CheckBox cbRTSPMjpegEnabled;
        internal System.Windows.Controls.CheckBox OnvifServerEnabledCheckBox;
        internal GUISDK.Controls.PasswordBoxWithHint OnvifServerPasswordBox;
        internal System.Windows.Controls.CheckBox cbMulticastEnable;
        internal System.Windows.Controls.ComboBox cmbMulticastInterface;
        internal GUISDK.Controls.NullableCheckBox CbAllowMobileClients;
        internal MobileServerExtraSettings MobileServerExtraSettings;
        internal System.Windows.Controls.TabItem NvrSettingsTab;
        internal System.Windows.Controls.StackPanel NvrUpdatePanel;
        internal System.Windows.Controls.TextBox UpdateServerArchiveBox;
        internal System.Windows.Controls.Button UpdateServerArchiveSelectBtn;
        internal System.Windows.Controls.Button UpdateServerStart;
        internal System.Windows.Controls.StackPanel NvrNetwrokPanel;
        internal System.Windows.Controls.ComboBox networkInterfaceComboBox;
        internal System.Windows.Controls.Button NetworkRefreshButton;
        internal System.Windows.Controls.TextBox IpTextBox;
        internal System.Windows.Controls.TextBox MaskTextBox;
        internal System.Windows.Controls.TextBox DefGatewayTextBox;
        internal System.Windows.Controls.TextBox DnsAdressTextBox;
        internal System.Windows.Controls.TextBox MacAdressTextBox;
        internal System.Windows.Controls.ComboBox modifyMethdComboBox;
        internal System.Windows.Controls.TextBox ConfIpTextBox;
        internal System.Windows.Controls.TextBox ConfMaskTextBox;
        internal System.Windows.Controls.TextBox ConfDefGatewayTextBox;
        internal System.Windows.Controls.TextBox ConfDnsAdressTextBox;
        internal System.Windows.Controls.Button ApplyNetworkBtn;
        internal System.Windows.Controls.StackPanel NvrDrivesHardwarePanel;
        internal System.Windows.Controls.DataGrid NvrPhysicalDrives;
        internal System.Windows.Controls.Button NvrFormatDrive;
        internal System.Windows.Controls.DataGrid NvrLogicDrives;
        internal System.Windows.Controls.StackPanel NvrTimePanel;
        internal System.Windows.Controls.TextBox RemoteTimeBox;
        internal System.Windows.Controls.TextBox LocalTimeBox;
        internal System.Windows.Controls.Button TimeSyncBtn;
        internal System.Windows.Controls.StackPanel NvrOtherPanel;
        internal System.Windows.Controls.Button RestartServiceBtn;
        internal System.Windows.Controls.Button RestartComputerBtn;
        internal System.Windows.Controls.Button LogsServerStart;
        internal System.Windows.Controls.TabItem ReplicationTab;
        internal System.Windows.Controls.StackPanel ReplicationPanel;
        internal System.Windows.Controls.TextBlock RelicationStatusTxt;
        internal System.Windows.Controls.TextBlock ReplicationSpeedTxt;
        internal System.Windows.Controls.Button ReplicationStart;
        internal System.Windows.Controls.Button ReplicationStop;
        internal System.Windows.Controls.Button ReplicationRefresh;
        internal System.Windows.Controls.TextBlock ReplicationFirstFrameTime;
        internal System.Windows.Controls.TextBlock ReplicationNowTime;
        internal System.Windows.Controls.StackPanel ReplicationGraphicsPanel;
        internal System.Windows.Controls.TextBlock ReplicationFirstFrameTimeTxt;
        internal System.Windows.Controls.TextBlock ReplicationLastFrameTimeTxt;
        internal System.Windows.Controls.TextBlock ReplicationOtherServersFirstFrameTime;
        internal System.Windows.Controls.TextBlock ReplicationOtherServersNowTime;
        internal System.Windows.Controls.StackPanel ReplicationOtherServersGraphicsPanel;
        internal System.Windows.Controls.TabItem WatchdogSettingsTab;
        internal Configurator.TabServers.WatchdogSettings.WatchdogSettingsView WatchdogSettingsView;
        internal System.Windows.Controls.TabItem OtherSettings;
        internal System.Windows.Controls.StackPanel ClientAutoUpdate;
        internal System.Windows.Controls.TextBlock ClientUpdateAvailabilityStatus;
        internal System.Windows.Controls.CheckBox ClientAutoUpdateEnabled;
        internal System.Windows.Controls.Button BApplyConfig;
        private bool _contentLoaded;
        public ServerCredentials Credentials
        {
            get { return this._credentials; }
            set { this._credentials = value; }
        }
        public bool? IsReplicationServer { get; set; }
        public ServerSettings ServerSettings { get { return this._serverSettings; } }
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }
        public ServerSettingsEditor()
        {
            this.InitializeComponent();
        }
        ~ServerSettingsEditor()
        {
            try
            {
                if (_checkTimeTimer != null)
                {
                    _checkTimeTimer.Start();
                    _checkTimeTimer = null;
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "nvrdxssdl");
            }
        }
        public ServerSettingsEditor(ISessionCredentials credentials, bool? isReplicationServer, CommonConfig config, DisabledFeaturesInfo disabledFeaturesInfo) : this()
        {
            this.Credentials = credentials;
            this._authInfo = credentials.GetAuthInfo();
            this._serverHardwareInfoProvider = new ServerHardwareInfoProvider(this._credentials.GetServerUrl(), this._authInfo);
            this.IsReplicationServer = isReplicationServer;
            this._commonConfig = config;
            string srvUrl = credentials.GetServerUrl();
            Text = ServerSettingsEditor_Strings.ServerAddress + srvUrl;
            AdvancedConfigProvider savedAdvancedConfigProvider = new AdvancedConfigProvider(srvUrl, credentials.GetAuthInfo());
            // Read server settings
            WaitDialog waitDialog = new WaitDialog(this, ConfiguratorMain_Strings.ConnectingToServer,
                delegate (IWaitDialogProgress host)
                {
                    return SrvRequestManager.RequestObj(new ServerSettingsRequest(srvUrl, this._authInfo));
                });
            waitDialog.Run();
            this._serverSettings = waitDialog.Result as ServerSettings;
            if (ClientEnvironment.IsLimitedMode())
            {
                this.OtherSettings.Visibility = Visibility.Collapsed;
            }

            if (_serverSettings == null)
                return;

            MobileServerExtraSettings.Initialize(_serverSettings.GatewaySettings);
            MobileServerExtraSettings.SettingsSaved += delegate(GatewaySettings settings)
                                                        {
                                                            var canInitConnection = _serverSettings.GatewaySettings.ForbidGateway;
                                                            _serverSettings.GatewaySettings = settings;
                                                            _serverSettings.GatewaySettings.ForbidGateway = canInitConnection;
                                                        };

            // Special feature if available
            if (!MelneDorEditionCapabilities.IsSslPortAdjustingAvailable(_serverSettings.MelneDorEdition))
            {
                this.pnSslPortSettings.Visibility = Visibility.Collapsed;
                this.cbPortOpeningEnabled.Visibility = Visibility.Collapsed;
            }

            if (!MelneDorEditionCapabilities.IsSupportNetworkSharing(_serverSettings.MelneDorEdition))
            {
                this.bEditNetworkDriveSettings.Visibility = Visibility.Collapsed;
            }

            if (_serverSettings.MelneDorEdition == MelneDorEditions.MelneDor100 || _serverSettings.MelneDorEdition == MelneDorEditions.MelneDor100Pos)
            {
                this.tbSslPort.IsEnabled = false;
            }

            if (!(_serverSettings.MelneDorEdition == MelneDorEditions.MelneDor100 || _serverSettings.MelneDorEdition == MelneDorEditions.MelneDor100Pos))
            {
                this.NvrSettingsTab.Visibility = Visibility.Collapsed;
            }
            else
            {
                if (!MelneDorEditionCapabilities.IsSupportUpdate(_serverSettings.MelneDorEdition))
                {
                    this.NvrUpdatePanel.Visibility = Visibility.Collapsed;
                }

                if (!MelneDorEditionCapabilities.IsSupportNetworkInterfaces(_serverSettings.MelneDorEdition))
                {
                    this.NvrNetwrokPanel.Visibility = Visibility.Collapsed;
                }
                else
                {
                    //request adapters info
                    GetAdaptersListFromServer(srvUrl, this._authInfo);
                    this.UpdateNvrNetworkPanel();
                }

                if (!MelneDorEditionCapabilities.IsSupportDriveHadwareInfo(_serverSettings.MelneDorEdition))
                {
                    this.NvrDrivesHardwarePanel.Visibility = Visibility.Collapsed;
                }
                else
                {
                    //request drives hardware info
                    waitDialog = new WaitDialog(this, ServerSettingsEditor_Strings.DrivesHardwareInfoRequest,
                    delegate (IWaitDialogProgress host)
                    {
                        return this._serverHardwareInfoProvider.SetDriveHardwares(DriveHardwareRequest.SetDriveHardwaresAction.GetHardwares, string.Empty);
                    });
                    waitDialog.Run();
                    this._diveHardwaresList = waitDialog.Result as List<DriveHardware>;
                    this.UpdateNvrDriveHardwares();
                }

                if (!MelneDorEditionCapabilities.IsSupportGetLogs(_serverSettings.MelneDorEdition))
                {
                    this.LogsServerStart.IsEnabled = false;
                }

                if (!MelneDorEditionCapabilities.IsSupportAdditionalSettings(_serverSettings.MelneDorEdition))
                {
                    this.OtherSettings.Visibility = Visibility.Collapsed;
                }

                if (!MelneDorEditionCapabilities.IsSupportSetTime(_serverSettings.MelneDorEdition))
                {
                    this.NvrTimePanel.Visibility = Visibility.Collapsed;
                }
                else
                {
                    try
                    {
                        waitDialog = new WaitDialog(this, ServerSettingsEditor_Strings.GetServerTimeRequest,
                    delegate (IWaitDialogProgress host)
                    {
                        return this.ReceiveObj(new SetOrGetTimeRequest(credentials.GetServerUrl(), this._authInfo, SetOrGetTimeAction.Get, DateTime.UtcNow.Ticks));
                    });
                        waitDialog.Run();
                        this._startMcTime = waitDialog.Result as McTimeStatus;
                        this._startUtcNow = DateTime.UtcNow;
                        this._checkTimeTimer = new DispatcherTimer(new TimeSpan(0, 0, 0, 1), SDKCommon.DefaultPluginDispatcherPriority, this.CheckTimeTimer_Tick, Dispatcher.CurrentDispatcher);
                        this._checkTimeTimer.Start();
                    }
                    catch (Exception err)
                    {
                        Logger.Error(err, "nvrdslslld");
                    }
                }
            }

            // Read drives info
            waitDialog = new WaitDialog(this, ServerSettingsEditor_Strings.DrivesInfoRequest,
                    delegate (IWaitDialogProgress host)
                    {
                        return this.ReceiveObj(new DrivesInfoRequest(srvUrl, this._authInfo));
                    });
            waitDialog.Run();
            _adiList = waitDialog.Result as List<ArchiveDriveInfo>;

            //В случае реплицированного сервера отобразим по таймлайну репликацию
            if (_adiList != null)
            {
                if (this.IsReplicationServer == true)
                {
                    waitDialog = new WaitDialog(this, ServerSettingsEditor_Strings.ReplicationInfoRequest,
                        delegate (IWaitDialogProgress host)
                        {
                            return (ReplicationInfo)this.ReceiveObj(new ReplicationInfoRequest(srvUrl, null, this._authInfo));
                        });
                    waitDialog.Run();
                    ReplicationInfo replicationInfo = waitDialog.Result as ReplicationInfo;
                    if (replicationInfo != null)
                    {
                        ReplicationTab.Visibility = Visibility.Visible;
                        UpdateReplicationStatus(replicationInfo);
                    }
                }
                else
                    ReplicationTab.Visibility = Visibility.Collapsed;

                // Save list of all archive drives
                foreach (ArchiveDriveInfo adi in _adiList)
                {
                    ArchiveDriveDataSource ads = new ArchiveDriveDataSource(disabledFeaturesInfo)
                    {
                        Name = adi.Name,
                        TotalSize = adi.TotalSize,
                        FreeSpace = adi.FreeSpace,
                        ArchivePath = ArchiveDefaults.ArchivePath,
                        DataFileSize = 1000,
                        MaxArchiveSize = adi.TotalSize
                    };
                    ads.MaxArchiveSize = ads.MaxArchiveSize - 10000;
                    ads.MaxArchiveSize = Math.Max(ads.MaxArchiveSize, 0);
                    ads.MinDriveFreeSpace = Math.Max(SizeHelper.GetPercent(adi.TotalSize, 5), 1000);
                    ads.DriveType = adi.DriveType;
                    _adSrcDrives.Add(ads);
                }

                // Update drives list with archive drives
                foreach (ArchiveDriveSettings addc in _serverSettings.archiveDrivesList)
                {
                    List<ArchiveDriveDataSource> appendToList = new List<ArchiveDriveDataSource>();
                    bool adjusted = false;
                    foreach (ArchiveDriveDataSource ads in _adSrcDrives)
                    {
                        if (ads.Name == addc.DriveName)
                        {
                            if (!ads.IsFilled)
                            {
                                ads.IsFilled = true;
                                ads.DriveId = addc.DriveId;
                                ads.DriveStatus = addc.DriveStatus;
                                ads.SetEnableWithoutCheck(addc.EnableArchiveOnDrive);
                                ads.ArchivePath = addc.Path;
                                ads.IsPathChangeable = _serverSettings.IsArchivePathChangeable;
                                ads.MinDriveFreeSpace = addc.MinFreeSpace;
                                ads.MaxArchiveSize = addc.MaxArchiveSize;
                                ads.EmergencyDrive = addc.EmergencyDrive;
                                ads.DuplicateDrive = addc.DuplicateDrive;
                                ads.SetDatabaseDriveWithoutCheck(addc.EnableDatabaseOnDrive);
                                if (ads.DriveStatus != ArchiveDriveStatus.Ok)
                                {
                                    if (lvDrivesErrorsTxt.Visibility != Visibility.Visible)
                                    {
                                        lvDrivesErrorsTxt.Visibility = Visibility.Visible;
                                        lvDrivesFixErrorInfoTxt.Visibility = Visibility.Visible;
                                    }
                                    else
                                        lvDrivesErrorsTxt.Text += Environment.NewLine;
                                    if (ads.DriveStatus == ArchiveDriveStatus.ConfigFileNotCorrect)
                                        lvDrivesErrorsTxt.Text += string.Format(ServerSettingsEditor_Strings.DriveConfFilesBlockedOrCorrupted, PathUtils.GetCorrectDriveName(ads.Name));
                                    else if (ads.DriveStatus == ArchiveDriveStatus.ConfigFileNotFound)
                                        lvDrivesErrorsTxt.Text += string.Format(Environment.NewLine + ServerSettingsEditor_Strings.DriveConfFilesNotExists, PathUtils.GetCorrectDriveName(ads.Name));
                                    else if (ads.DriveStatus == ArchiveDriveStatus.ConfigFileNotMatch)
                                    {
                                        lvDrivesErrorsTxt.Text += string.Format(Environment.NewLine + ServerSettingsEditor_Strings.DriveConfFilesNotMatch, PathUtils.GetCorrectDriveName(ads.Name));
                                        lvDrivesFixErrorInfoTxt.Text += string.Format(ServerSettingsEditor_Strings.DriveConfFilesNotMatchInfo, PathUtils.GetCorrectDriveName(ads.Name));
                                    }
                                    else if (ads.DriveStatus == ArchiveDriveStatus.LogicDriveNotExists)
                                        lvDrivesErrorsTxt.Text += string.Format(Environment.NewLine + ServerSettingsEditor_Strings.DriveNotExists, PathUtils.GetCorrectDriveName(ads.Name));
                                    else if (ads.DriveStatus == ArchiveDriveStatus.DublicateDriveId)
                                    {
                                        lvDrivesErrorsTxt.Text += string.Format(Environment.NewLine + ServerSettingsEditor_Strings.DublicateDriveId, PathUtils.GetCorrectDriveName(ads.Name));
                                        lvDrivesFixErrorInfoTxt.Text += string.Format(ServerSettingsEditor_Strings.DublicateDriveInfo, PathUtils.GetCorrectDriveName(ads.Name));
                                    }
                                    else if (ads.DriveStatus == ArchiveDriveStatus.DublicateDriveName)
                                    {
                                        lvDrivesErrorsTxt.Text += string.Format(Environment.NewLine + ServerSettingsEditor_Strings.DublicateDriveName, PathUtils.GetCorrectDriveName(ads.Name));
                                        lvDrivesFixErrorInfoTxt.Text += string.Format(ServerSettingsEditor_Strings.DublicateDriveInfo, PathUtils.GetCorrectDriveName(ads.Name));
                                    }
                                }

                                if (ads.DriveType == DriveType.Network && ads.EnableDatabaseOnDrive)
                                {
                                    if (lvDrivesErrorsTxt.Visibility != Visibility.Visible)
                                        lvDrivesErrorsTxt.Visibility = Visibility.Visible;
                                    else
                                        lvDrivesErrorsTxt.Text += Environment.NewLine;

                                    lvDrivesErrorsTxt.Text += string.Format(ServerSettingsEditor_Strings.DatabaseOnNetworkDriveWarning, PathUtils.GetCorrectDriveName(ads.Name));
                                }
                                // Mark adjusted
                                adjusted = true;
                                break;
                            }
                            else
                            {
                                // Add another entry for the same drive
                                ArchiveDriveDataSource nads = new ArchiveDriveDataSource(disabledFeaturesInfo)
                                {
                                    IsFilled = true,
                                    Name = ads.Name,
                                    TotalSize = ads.TotalSize,
                                    FreeSpace = ads.FreeSpace,
                                    DriveType = ads.DriveType,
                                    ArchivePath = ads.ArchivePath,
                                    DataFileSize = ads.DataFileSize
                                };
                                nads.DriveType = ads.DriveType;
                                nads.DriveId = addc.DriveId;
                                nads.DriveStatus = addc.DriveStatus;
                                nads.SetEnableWithoutCheck(addc.EnableArchiveOnDrive);
                                nads.ArchivePath = addc.Path;
                                nads.IsPathChangeable = _serverSettings.IsArchivePathChangeable;
                                nads.MinDriveFreeSpace = addc.MinFreeSpace;
                                nads.MaxArchiveSize = addc.MaxArchiveSize;
                                nads.EmergencyDrive = addc.EmergencyDrive;
                                nads.DuplicateDrive = addc.DuplicateDrive;
                                nads.SetDatabaseDriveWithoutCheck(addc.EnableDatabaseOnDrive);
                                if (nads.DriveStatus != ArchiveDriveStatus.Ok)
                                {
                                    if (lvDrivesErrorsTxt.Visibility != Visibility.Visible)
                                    {
                                        lvDrivesErrorsTxt.Visibility = Visibility.Visible;
                                        lvDrivesFixErrorInfoTxt.Visibility = Visibility.Visible;
                                    }
                                    else
                                        lvDrivesErrorsTxt.Text += Environment.NewLine;

                                    if (nads.DriveStatus == ArchiveDriveStatus.ConfigFileNotCorrect)
                                        lvDrivesErrorsTxt.Text += string.Format(ServerSettingsEditor_Strings.DriveConfFilesBlockedOrCorrupted, PathUtils.GetCorrectDriveName(nads.Name));
                                    else if (nads.DriveStatus == ArchiveDriveStatus.ConfigFileNotFound)
                                        lvDrivesErrorsTxt.Text += string.Format(Environment.NewLine + ServerSettingsEditor_Strings.DriveConfFilesNotExists, PathUtils.GetCorrectDriveName(nads.Name));
                                    else if (nads.DriveStatus == ArchiveDriveStatus.ConfigFileNotMatch)
                                    {
                                        lvDrivesErrorsTxt.Text += string.Format(Environment.NewLine + ServerSettingsEditor_Strings.DriveConfFilesNotMatch, PathUtils.GetCorrectDriveName(ads.Name));
                                        lvDrivesFixErrorInfoTxt.Text += string.Format(ServerSettingsEditor_Strings.DriveConfFilesNotMatchInfo, PathUtils.GetCorrectDriveName(ads.Name));
                                    }
                                    else if (nads.DriveStatus == ArchiveDriveStatus.LogicDriveNotExists)
                                        lvDrivesErrorsTxt.Text += string.Format(Environment.NewLine + ServerSettingsEditor_Strings.DriveNotExists, PathUtils.GetCorrectDriveName(nads.Name));
                                    else if (nads.DriveStatus == ArchiveDriveStatus.DublicateDriveId)
                                    {
                                        lvDrivesErrorsTxt.Text += string.Format(Environment.NewLine + ServerSettingsEditor_Strings.DublicateDriveId, PathUtils.GetCorrectDriveName(ads.Name));
                                        lvDrivesFixErrorInfoTxt.Text += string.Format(ServerSettingsEditor_Strings.DublicateDriveInfo, PathUtils.GetCorrectDriveName(ads.Name));
                                    }
                                    else if (nads.DriveStatus == ArchiveDriveStatus.DublicateDriveName)
                                    {
                                        lvDrivesErrorsTxt.Text += string.Format(Environment.NewLine + ServerSettingsEditor_Strings.DublicateDriveName, PathUtils.GetCorrectDriveName(ads.Name));
                                        lvDrivesFixErrorInfoTxt.Text += string.Format(ServerSettingsEditor_Strings.DublicateDriveInfo, PathUtils.GetCorrectDriveName(ads.Name));
                                    }
                                }
                                appendToList.Add(nads);
                                adjusted = true;
                                break;
                            }
                        }
                    }
                    if (appendToList.Count > 0)
                        _adSrcDrives.AddRange(appendToList);
                    // Add a drive that is not present on the server
                    if (!adjusted)
                    {
                        ArchiveDriveDataSource nads = new ArchiveDriveDataSource(disabledFeaturesInfo)
                        {
                            IsFilled = true,
                            DriveId = addc.DriveId,
                            DriveStatus = addc.DriveStatus,
                            Name = addc.DriveName,
                            TotalSize = 0,
                            FreeSpace = 0,
                            DriveType = addc.DriveType,
                            ArchivePath = addc.Path,
                            IsPathChangeable = _serverSettings.IsArchivePathChangeable,
                            MinDriveFreeSpace = addc.MinFreeSpace,
                            MaxArchiveSize = addc.MaxArchiveSize,
                            EmergencyDrive = addc.EmergencyDrive,
                            DuplicateDrive = addc.DuplicateDrive
                        };
                        nads.SetDatabaseDriveWithoutCheck(addc.EnableDatabaseOnDrive);
                        nads.SetEnableWithoutCheck(addc.EnableArchiveOnDrive);

                        if (nads.DriveStatus != ArchiveDriveStatus.Ok)
                        {
                            if (lvDrivesErrorsTxt.Visibility != Visibility.Visible)
                            {
                                lvDrivesErrorsTxt.Visibility = Visibility.Visible;
                                lvDrivesFixErrorInfoTxt.Visibility = Visibility.Visible;
                            }
                            else
                                lvDrivesErrorsTxt.Text += Environment.NewLine;

                            if (nads.DriveStatus == ArchiveDriveStatus.ConfigFileNotCorrect)
                                lvDrivesErrorsTxt.Text += string.Format(ServerSettingsEditor_Strings.DriveConfFilesBlockedOrCorrupted, PathUtils.GetCorrectDriveName(nads.Name));
                            else if (nads.DriveStatus == ArchiveDriveStatus.ConfigFileNotFound)
                                lvDrivesErrorsTxt.Text += string.Format(Environment.NewLine + ServerSettingsEditor_Strings.DriveConfFilesNotExists, PathUtils.GetCorrectDriveName(nads.Name));
                            else if (nads.DriveStatus == ArchiveDriveStatus.ConfigFileNotMatch)
                            {
                                lvDrivesErrorsTxt.Text += string.Format(Environment.NewLine + ServerSettingsEditor_Strings.DriveConfFilesNotMatch, PathUtils.GetCorrectDriveName(nads.Name));
                                lvDrivesFixErrorInfoTxt.Text += string.Format(ServerSettingsEditor_Strings.DriveConfFilesNotMatchInfo, PathUtils.GetCorrectDriveName(nads.Name));
                            }
                            else if (nads.DriveStatus == ArchiveDriveStatus.LogicDriveNotExists)
                                lvDrivesErrorsTxt.Text += string.Format(Environment.NewLine + ServerSettingsEditor_Strings.DriveNotExists, PathUtils.GetCorrectDriveName(nads.Name));
                            else if (nads.DriveStatus == ArchiveDriveStatus.DublicateDriveId)
                            {
                                lvDrivesErrorsTxt.Text += string.Format(Environment.NewLine + ServerSettingsEditor_Strings.DublicateDriveId, PathUtils.GetCorrectDriveName(nads.Name));
                                lvDrivesFixErrorInfoTxt.Text += string.Format(ServerSettingsEditor_Strings.DublicateDriveInfo, PathUtils.GetCorrectDriveName(nads.Name));
                            }
                            else if (nads.DriveStatus == ArchiveDriveStatus.DublicateDriveName)
                            {
                                lvDrivesErrorsTxt.Text += string.Format(Environment.NewLine + ServerSettingsEditor_Strings.DublicateDriveName, PathUtils.GetCorrectDriveName(nads.Name));
                                lvDrivesFixErrorInfoTxt.Text += string.Format(ServerSettingsEditor_Strings.DublicateDriveInfo, PathUtils.GetCorrectDriveName(nads.Name));
                            }
                        }

                        _adSrcDrives.Add(nads);
                    }
                }

                _adSrcList = new ObservableCollection<ArchiveDriveDataSource>(_adSrcDrives);

                waitDialog = new WaitDialog(this, ServerSettingsEditor_Strings.ServerInfoRequest,
                    delegate (IWaitDialogProgress host)
                    {
                        return SrvRequestManager.RequestObj(new ServerInfoRequest(srvUrl));
                    });
                waitDialog.Run();
                var serverInfo = waitDialog.Result as ServerInfo;
                try
                {
                    if (serverInfo != null)
                    {
                        var appType = AppInfo.GetAppType();
                        var appPresentationType = (AppTypeHelper.GetPresentationName(appType));
                        if (string.Equals(serverInfo.ClientUpdateVersion, new Version().ToString())) //failure on service's side - empty value will be set in case of update failure
                        {
                            ClientUpdateAvailabilityStatus.Style = StyleDictionary.ErrorTextBlockStyle;
                            ClientUpdateAvailabilityStatus.Text = string.Format(ServerSettingsEditor_Strings.ClientAutoUpdateAvailabilityStatusFail, appPresentationType);
                        }
                        else if (serverInfo.ClientUpdateVersion != serverInfo.ServerVersion)
                        {
                            ClientUpdateAvailabilityStatus.Style = StyleDictionary.ErrorTextBlockStyle;
                            ClientUpdateAvailabilityStatus.Text = string.Format(ServerSettingsEditor_Strings.ClientAutoUpdateAvailabilityStatusVersionMismatch, appPresentationType,
                                                                    serverInfo.ClientUpdateVersion, serverInfo.ServerVersion);
                        }
                        else
                        {
                            ClientUpdateAvailabilityStatus.Foreground = StyleDictionary.DarkGrayBrush;
                            ClientUpdateAvailabilityStatus.Text = string.Format(ServerSettingsEditor_Strings.ClientAutoUpdateAvailabilityStatusOK, appPresentationType, serverInfo.ClientUpdateVersion);
                        }

                        ClientAutoUpdateEnabled.IsChecked = serverInfo.IsClientAutoUpdateEnabled ?? false;
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error(ex, "");
                }

            }

            this.tbRtspPort.Text = _serverSettings.RtspServerSettings.Port.ToString();
            this.cbRTSPEnabled.IsChecked = _serverSettings.RtspServerSettings.IsEnabled;
            this.cbRTSPMjpegEnabled.IsChecked = _serverSettings.RtspServerSettings.IsMjpegEnabled;

            OnvifServerEnabledCheckBox.IsChecked = _serverSettings.OnvifServerSettings.IsEnabled;
            OnvifServerPasswordBox.Password = _serverSettings.OnvifServerSettings.PlainPassword;
            this.cbUpnpEnabled.IsChecked = _serverSettings.IsUseUpnp;
            this.cbPortOpeningEnabled.IsChecked = _serverSettings.IsPortOpeningEnable;
            this.cbMulticastEnable.IsChecked = _serverSettings.MulticastAllowed;
            this.cmbMulticastInterface.IsEnabled = cbMulticastEnable.IsChecked != null && cbMulticastEnable.IsChecked.Value;

            if (_adaptersList == null || _adaptersList.Count == 0)
                GetAdaptersListFromServer(srvUrl, this._authInfo);

            FillComboBoxFromAdaptersList(cmbMulticastInterface, _serverSettings.MulticastInterfaceMacAddress);

            if (_serverSettings.GatewaySettings.ForbidGateway)
                this.CbAllowMobileClients.IsChecked = false;
            else
                this.CbAllowMobileClients.IsChecked = true;

            this.DataContext = _serverSettings.EventsSaveSettings;
            LvDrives.ItemsSource = _adSrcList;
            if (_adiList == null)
                _serverSettings = null;
            if (_serverSettings != null)
                _serverSettingsCopy = DeepCopyHelper.DeepCopy(_serverSettings);

            // Watchdog settings
            var notificationserver = new Gardalor.GUI.MessageBoxServiceProvider();
            var vmModel = new Configurator.TabServers.WatchdogSettings.WatchdogSettingsModel(new Configurator.TabServers.WatchdogSettings.WatchdogRequestsFactory(credentials, this._authInfo));
            var vm = new Configurator.TabServers.WatchdogSettings.WatchdogSettingsVm(_serverSettings, vmModel, notificationserver);
            this.WatchdogSettingsView.DataContext = vm;
        }
        public bool CanBeClosedWithoutApplyingSettings()
        {
            UpdateServerSettings(false);
            if (_serverSettings != null)
            {
                bool needsApplyingSettings = _serverSettings.archiveDrivesList.Count != _serverSettingsCopy.archiveDrivesList.Count;
                if (!needsApplyingSettings)
                {
                    for (int j = 0; j < _serverSettings.archiveDrivesList.Count; j++)
                    {
                        if (needsApplyingSettings = !EqualityHelper.AreObjectsTheSame(_serverSettings.archiveDrivesList[j], _serverSettingsCopy.archiveDrivesList[j]))
                            break;
                    }
                }
                if (!needsApplyingSettings)
                {
                    // Compare all other settings, but NOT drives
                    List<ArchiveDriveSettings> drives1 = _serverSettings.archiveDrivesList;
                    List<ArchiveDriveSettings> drives2 = _serverSettingsCopy.archiveDrivesList;
                    _serverSettings.archiveDrivesList = null;
                    _serverSettingsCopy.archiveDrivesList = null;
                    needsApplyingSettings = !EqualityHelper.AreObjectsTheSame(_serverSettings, _serverSettingsCopy);
                    _serverSettings.archiveDrivesList = drives1;
                    _serverSettingsCopy.archiveDrivesList = drives2;
                }
                if (needsApplyingSettings)
                {
                    return GUIcommon.ConfirmDlg(ServerSettingsEditor_Strings.ServerSettingsWasntApplied);
                }
            }
            return true;
        }
        private bool UpdateServerSettings(bool checkForErrors)
        {
            if (_adiList == null)
                return false;
            // Update settings from drives list
            _serverSettings.archiveDrivesList.Clear();
            foreach (ArchiveDriveDataSource item in _adSrcList)
            {
                if (item.EnabledArchive || item.EnableDatabaseOnDrive)
                {
                    ArchiveDriveSettings ads = new ArchiveDriveSettings();
                    // Check for errors
                    if (checkForErrors)
                    {
                        if (!Regex.IsMatch(item.ArchivePath, "^[a-zA-Z0-9_-]+$"))
                        {
                            GUIcommon.ShowInfo(ServerSettingsEditor_Strings.IncorrectArchivePath);
                            return false;
                        }

                        if (_serverSettings.MelneDorEdition == MelneDorEditions.MelneDor100 && item.Name == "/")
                        {
                            GUIcommon.ShowInfo(ServerSettingsEditor_Strings.LinuxNVRLimits + " " + item.Name);
                            return false;
                        }
                    }

                    ads.DriveId = item.DriveId;
                    ads.DriveStatus = item.DriveStatus;
                    ads.Path = item.ArchivePath;
                    ads.MinFreeSpace = item.MinDriveFreeSpace;
                    ads.MaxArchiveSize = item.MaxArchiveSize;
                    ads.DriveType = item.DriveType;
                    ads.DriveName = item.Name;
                    ads.EnableArchiveOnDrive = item.EnabledArchive;
                    ads.EmergencyDrive = item.EmergencyDrive;
                    ads.EnableDatabaseOnDrive = item.EnableDatabaseOnDrive;
                    ads.DuplicateDrive = item.DuplicateDrive;

                    _serverSettings.archiveDrivesList.Add(ads);
                }
            }
            // Check for at least one drive has archive enabled
            if (!checkForErrors)
            {
                return false;
            }

            if (_serverSettings.archiveDrivesList.Count == 0)
            {
                GUIcommon.ShowInfo(ServerSettingsEditor_Strings.NoSelectedDrives);
            }

            // Check every new drives for dublicated presence through server
            if (_serverSettingsCopy != null && _serverSettings.archiveDrivesList != null && _serverSettingsCopy.archiveDrivesList != null)
            {
                List<ArchiveDriveSettings> driversToSkip = new List<ArchiveDriveSettings>();
                bool hasInvalidDrives = false;
                foreach (ArchiveDriveSettings cDrive in _serverSettings.archiveDrivesList)
                {
                    if (cDrive.DriveId == Guid.Empty)
                    {
                        bool dscExists = false;
                        foreach (ArchiveDriveSettings iDrive in _serverSettingsCopy.archiveDrivesList)
                        {
                            if (cDrive.DriveName == iDrive.DriveName)
                            {
                                dscExists = true;
                                break;
                            }
                        }
                        if (!dscExists)
                        {
                            bool pos1 = false;
                            bool pos2 = false;
                            CheckLogicDriveRequestType sendCheckLogicDriveRequestType = CheckLogicDriveRequestType.Check;
                            CheckLogicDriveAnswer answer = null;
                            while (true)
                            {
                                answer = null;
                                bool exceptionInThread = false;
                                try
                                {
                                    ArchiveDriveSettings localDrive = cDrive;
                                    CheckLogicDriveRequestType localcheckLogicDriveRequestType = sendCheckLogicDriveRequestType;

                                    var checkLogicDriveWaitDialog = new WaitDialog(this, ServerSettingsEditor_Strings.WaitingServerResponse,
                                        host => { using (var requestMngr = new SrvRequestManager(new CheckLogicDriveRequest(_credentials.GetServerUrl(), _authInfo,
                                                localDrive, localcheckLogicDriveRequestType)))
                                        {
                                            object waitDialogResult;
                                            while ((waitDialogResult = requestMngr.Receive()) != null)
                                            {
                                                if (waitDialogResult is CheckLogicDriveAnswer)
                                                {
                                                    var checkResult = (waitDialogResult as CheckLogicDriveAnswer).checkLogicDriveAnswerResult;
                                                    if (checkResult != CheckLogicDriveAnswerResult.Wait)   // Wait means that we don't have final answer
                                                    {
                                                        exceptionInThread = true;
                                                        return waitDialogResult;
                                                    }
                                                }
                                            }
                                        }
                                        return null;
                                    },
                                        false, WaitDialogStyle.Default, 5000);
                                    checkLogicDriveWaitDialog.Run();

                                    answer = checkLogicDriveWaitDialog.Result as CheckLogicDriveAnswer;
                                }
                                catch (Exception ex)
                                {
                                    Logger.Error(ex, "sofdosodsod");
                                }

                                if (!exceptionInThread)
                                {
                                    GUIcommon.ShowInfo(ServerSettingsEditor_Strings.CheckLogicDriveReceiveError);
                                    break;
                                }

                                if (answer.checkLogicDriveAnswerResult == CheckLogicDriveAnswerResult.CheckPassed && answer.newDriveId != Guid.Empty)
                                {
                                    pos1 = true;
                                    if (answer.checkLogicDriveRequestType == CheckLogicDriveRequestType.Send)
                                        GUIcommon.ShowInfo(string.Format(ServerSettingsEditor_Strings.CheckLogicDriveSuccessAppend, PathUtils.GetCorrectDriveName(cDrive.DriveName)));
                                    else if (answer.checkLogicDriveRequestType == CheckLogicDriveRequestType.Delete)
                                        GUIcommon.ShowInfo(string.Format(ServerSettingsEditor_Strings.CheckLogicDriveSuccessDelete, PathUtils.GetCorrectDriveName(cDrive.DriveName)));
                                    break;
                                }

                                LogicDriveConflictResolver ldcr = new LogicDriveConflictResolver();
                                ldcr.Title.Text = string.Format(ServerSettingsEditor_Strings.CheckLogicDriveConflictResolverSubTitle, PathUtils.GetCorrectDriveName(cDrive.DriveName));
                                ldcr.AppendTxt.Text = string.Format(ServerSettingsEditor_Strings.CheckLogicDriveAppendToArchiveAction, PathUtils.GetCorrectDriveName(cDrive.DriveName));
                                ldcr.DeleteTxt.Text = string.Format(ServerSettingsEditor_Strings.CheckLogicDriveDeleteArchiveAction, PathUtils.GetCorrectDriveName(cDrive.DriveName));
                                ldcr.CancelTxt.Text = string.Format(ServerSettingsEditor_Strings.CheckLogicDriveCancelAction, PathUtils.GetCorrectDriveName(cDrive.DriveName));
                                ldcr.DeleteWarningText = string.Format(ServerSettingsEditor_Strings.CheckLogicDriveDeleteWarningQuestion, PathUtils.GetCorrectDriveName(cDrive.DriveName));

                                Window window = new Window();
                                window.Width = 675;
                                window.Title = string.Format(ServerSettingsEditor_Strings.CheckLogicDriveConflictResolverTitle, PathUtils.GetCorrectDriveName(cDrive.DriveName));
                                window.Style = StyleDictionary.WindowStyle;
                                window.Background = StyleDictionary.WhiteBrush;
                                window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                                window.SizeToContent = SizeToContent.Height;
                                window.ResizeMode = ResizeMode.NoResize;
                                window.Content = ldcr;
                                window.ShowInTaskbar = false;
                                try
                                {
                                    window.Owner = AncestorHelper.FindAncestor<Window>(this);
                                }
                                catch (Exception)
                                {
                                }

                                if (answer.checkLogicDriveAnswerResult == CheckLogicDriveAnswerResult.DriveNotExists)
                                {
                                    ldcr.DescriptionText = string.Format(ServerSettingsEditor_Strings.CheckLogicDriveDriveNotFound, PathUtils.GetCorrectDriveName(cDrive.DriveName));
                                    ldcr.AppendToArchive.IsEnabled = false;
                                    ldcr.DeleteArchive.IsEnabled = false;
                                    window.ShowDialog();
                                    if (ldcr.UserClickedButton != LogicDriveConflictResolver.ClickedButton.Cancel)
                                    {
                                        break;
                                    }
                                    else
                                    {
                                        pos2 = true;
                                        break;
                                    }
                                }
                                else if (answer.checkLogicDriveAnswerResult == CheckLogicDriveAnswerResult.DiveWithNotUniqueId)
                                {
                                    ldcr.DescriptionText = string.Format(ServerSettingsEditor_Strings.CheckLogicDriveDublicateDriveIdFound, PathUtils.GetCorrectDriveName(cDrive.DriveName));
                                    ldcr.AppendToArchive.IsEnabled = false;
                                    window.ShowDialog();
                                    if (ldcr.UserClickedButton == LogicDriveConflictResolver.ClickedButton.Delete)
                                    {
                                        sendCheckLogicDriveRequestType = CheckLogicDriveRequestType.Delete;
                                    }
                                    else if (ldcr.UserClickedButton != LogicDriveConflictResolver.ClickedButton.Cancel)
                                    {
                                        break;
                                    }
                                    else
                                    {
                                        pos2 = true;
                                        break;
                                    }
                                }
                                else if (answer.checkLogicDriveAnswerResult == CheckLogicDriveAnswerResult.ArchiveIdNotMatchConfigIdAndNextArchivesNotExists)
                                {
                                    ldcr.DescriptionText = string.Format(ServerSettingsEditor_Strings.CheckLogicDriveDublicateDriveLetterFound, PathUtils.GetCorrectDriveName(cDrive.DriveName));
                                    ldcr.AppendToArchive.IsEnabled = false;
                                    ldcr.DeleteArchive.IsEnabled = false;
                                    window.ShowDialog();
                                    if (ldcr.UserClickedButton != LogicDriveConflictResolver.ClickedButton.Cancel)
                                    {
                                        break;
                                    }
                                    else
                                    {
                                        pos2 = true;
                                        break;
                                    }
                                }
                                else if (answer.checkLogicDriveAnswerResult == CheckLogicDriveAnswerResult.DiveWithStrangeArchiveFiles)
                                {
                                    ldcr.DescriptionText = string.Format(ServerSettingsEditor_Strings.CheckLogicDriveWithStrangeArchiveFiles, PathUtils.GetCorrectDriveName(cDrive.DriveName));
                                    ldcr.AppendToArchive.IsEnabled = false;
                                    window.ShowDialog();
                                    if (ldcr.UserClickedButton == LogicDriveConflictResolver.ClickedButton.Delete)
                                    {
                                        sendCheckLogicDriveRequestType = CheckLogicDriveRequestType.Delete;
                                    }
                                    else if (ldcr.UserClickedButton != LogicDriveConflictResolver.ClickedButton.Cancel)
                                    {
                                        break;
                                    }
                                    else
                                    {
                                        pos2 = true;
                                        break;
                                    }
                                }
                                else if (answer.checkLogicDriveAnswerResult == CheckLogicDriveAnswerResult.DiveWithForeignArchiveFile)
                                {
                                    ldcr.DescriptionText = string.Format(ServerSettingsEditor_Strings.CheckLogicDriveFoundForeignArchive, PathUtils.GetCorrectDriveName(cDrive.DriveName));
                                    window.ShowDialog();
                                    if (ldcr.UserClickedButton == LogicDriveConflictResolver.ClickedButton.Delete)
                                    {
                                        sendCheckLogicDriveRequestType = CheckLogicDriveRequestType.Delete;
                                    }
                                    else if (ldcr.UserClickedButton == LogicDriveConflictResolver.ClickedButton.Append)
                                    {
                                        sendCheckLogicDriveRequestType = CheckLogicDriveRequestType.Send;
                                    }
                                    else
                                    {
                                        if (ldcr.UserClickedButton == LogicDriveConflictResolver.ClickedButton.Cancel)
                                        {
                                            pos2 = true;
                                        }
                                        break;
                                    }
                                }
                                else
                                {
                                    ldcr.DescriptionText = string.Format(ServerSettingsEditor_Strings.CheckLogicDriveUnexpectedError, PathUtils.GetCorrectDriveName(cDrive.DriveName));
                                    ldcr.AppendToArchive.IsEnabled = false;
                                    ldcr.DeleteArchive.IsEnabled = false;
                                    window.ShowDialog();
                                    if (ldcr.UserClickedButton == LogicDriveConflictResolver.ClickedButton.Cancel)
                                    {
                                        pos2 = true;
                                    }
                                    break;
                                }
                            }
                            if (pos1)
                            {
                                cDrive.DriveId = answer.newDriveId;
                            }
                            else
                            {
                                if (pos2)
                                {
                                    driversToSkip.Add(cDrive);
                                }
                                hasInvalidDrives = true;
                            }
                        }
                    }
                }
                if (driversToSkip.Count > 0)
                {
                    foreach (ArchiveDriveSettings sDrive in driversToSkip)
                    {
                        foreach (ArchiveDriveDataSource dsSrc in _adSrcList)
                        {
                            if (dsSrc.DriveId == Guid.Empty)
                            {
                                if (sDrive.DriveName.ToUpperInvariant() == dsSrc.Name.ToUpperInvariant())
                                    dsSrc.EnabledArchive = false;
                            }
                        }
                    }
                    LvDrives.ItemsSource = null;
                    LvDrives.ItemsSource = _adSrcList;
                }
                if (hasInvalidDrives)
                    return false;
            }

            return true;
        }
        private Exception ExecSrvCmd(ServerRequest commandObj)
        {
            Exception exceptionInThread = null;
            try
            {
                exceptionInThread = SrvRequestManager.ExecCommand(commandObj);
                if (exceptionInThread != null)
                    throw exceptionInThread;
            }
            catch (ServerLicenseException)
            {
                exceptionInThread = new Exception(Common_Strings.MsgIncorrectLicense);
            }
            catch (ServerNotConfiguredException)
            {
                exceptionInThread = new Exception(Common_Strings.MsgNotConfigured);
            }
            catch (ServerNotAuthentificatedException)
            {
                exceptionInThread = new Exception(Common_Strings.MsgWrongAuthentificate);
            }
            catch (ServerAccessDeniedException)
            {
                exceptionInThread = new Exception(Common_Strings.MsgNotAuthorizated);
            }
            catch (ServerRequestErrorException)
            {
                // Request reject
            }
            catch (Gardalor.ClientServer.ClientLib.ServerConnectionException)
            {
                exceptionInThread = new Exception(Common_Strings.MsgServerUnavailable);
            }
            catch (ServerArchiveFilesCorrupted)
            {
                exceptionInThread = new Exception(Common_Strings.MsgArchiveFilesCorrupted);
            }
            catch (ServerIncorrectConfigException)
            {
                exceptionInThread = new Exception(Common_Strings.MsgIncorrectConfig);
            }
            catch (Exception)
            {
                exceptionInThread = new Exception(Common_Strings.MsgServerUnavailable);
                Logger.Error(exceptionInThread, "");
            }

            return exceptionInThread;
        }
        private void bApplyConfig_Click(object sender, RoutedEventArgs e)
        {
            if (!UpdateServerSettings(true))
                return;

            //set onvif server info from UI
            var enabled = OnvifServerEnabledCheckBox.IsChecked.GetValueOrDefault();
            string password = OnvifServerPasswordBox.Password;
            _serverSettings.OnvifServerSettings = new OnvifServerSettings(enabled, password);

            MobileServerExtraSettings.SaveSettings();

            var serverUrl = this._credentials.GetServerUrl();
            var waitDialog = new WaitDialog(this, ServerSettingsEditor_Strings.ApplyServerSettingsRequest,
                    delegate (IWaitDialogProgress host)
                    {
                        return this.ExecSrvCmd(new ApplyServerSettingsRequest(serverUrl, this._serverSettings,
                            this._authInfo));
                    });
            waitDialog.Run();

            var applyException = waitDialog.Result as Exception;
            if (applyException != null)
            {
                Logger.Warning(string.Format("Не удалось применить настройки сервера.\n{0}", applyException));
                GUIcommon.ShowInfo(ServerSettingsEditor_Strings.ApplyConfigFailed + "\n\n" + applyException.Message);
                return;
            }
            GUIcommon.ShowInfo(ServerSettingsEditor_Strings.ConfigIsApplied);
            UpdateServerSettings(false);
            _serverSettingsCopy = DeepCopyHelper.DeepCopy(_serverSettings);
            this.CloseServerSettingsEditor();
        }
        private void bEditNetworkDriveSettings_Click(object sender, RoutedEventArgs e)
        {
            if (_serverSettings != null && _adiList != null)
            {
                NetworkDriveEditorWnd networkDriveEditorWndSmall = new NetworkDriveEditorWnd(_serverSettings, _adiList)
                {
                    Owner = GUIcommon.FindActiveWindow()
                };

                if (networkDriveEditorWndSmall.ShowDialog() == true)
                {
                    _serverSettings.networkDrives = networkDriveEditorWndSmall.ChangedSettings.networkDrives;

                    // Save changes on server - no, simply apply settings
                    bApplyConfig_Click(this, new RoutedEventArgs());
                }
            }
        }
        private void ReplicationStart_Click(object sender, RoutedEventArgs e)
        {
            WaitDialog waitDialog = new WaitDialog(this, ServerSettingsEditor_Strings.ReplicationInfoRequest,
                delegate (IWaitDialogProgress host)
                {
                    return this.ReceiveObj(new ReplicationInfoRequest(_credentials.GetServerUrl(), true, this._authInfo));
                });
            waitDialog.Run();
            var replicationInfo = waitDialog.Result as ReplicationInfo;
            if (replicationInfo != null)
            {
                UpdateReplicationStatus(replicationInfo);
            }
        }
        private void ReplicationStop_Click(object sender, RoutedEventArgs e)
        {
            WaitDialog waitDialog = new WaitDialog(this, ServerSettingsEditor_Strings.ReplicationInfoRequest,
                delegate (IWaitDialogProgress host)
                {
                    return this.ReceiveObj(new ReplicationInfoRequest(_credentials.GetServerUrl(), false, this._authInfo));
                });
            waitDialog.Run();
            var replicationInfo = waitDialog.Result as ReplicationInfo;
            if (replicationInfo != null)
            {
                UpdateReplicationStatus(replicationInfo);
            }
        }
        private void ReplicationRefresh_Click(object sender, RoutedEventArgs e)
        {
            WaitDialog waitDialog = new WaitDialog(this, ServerSettingsEditor_Strings.ReplicationInfoRequest,
                delegate (IWaitDialogProgress host)
                {
                    return this.ReceiveObj(new ReplicationInfoRequest(_credentials.GetServerUrl(), null, this._authInfo));
                });
            waitDialog.Run();
            var replicationInfo = waitDialog.Result as ReplicationInfo;
            if (replicationInfo != null)
            {
                UpdateReplicationStatus(replicationInfo);
            }
        }
        private object ReceiveObj(ServerRequest requestObj)
        {
            object receivedObj = null;
            try
            {
                receivedObj = SrvRequestManager.ReceiveObject(requestObj);
            }
            catch (ServerLicenseException)
            {
                GUIcommon.ShowInfo(Common_Strings.MsgIncorrectLicense);
            }
            catch (ServerNotConfiguredException)
            {
                GUIcommon.ShowInfo(Common_Strings.MsgNotConfigured);
            }
            catch (ServerNotAuthentificatedException)
            {
                GUIcommon.ShowInfo(Common_Strings.MsgWrongAuthentificate);
            }
            catch (ServerAccessDeniedException)
            {
                GUIcommon.ShowInfo(Common_Strings.MsgNotAuthorizated);
            }
            catch (ServerRequestErrorException ex)
            {
                GUIcommon.ShowInfo(ex.Message);
            }
            catch (Gardalor.ClientServer.ClientLib.ServerConnectionException)
            {
                GUIcommon.ShowInfo(Common_Strings.MsgServerUnavailable);
            }
            catch (ServerArchiveFilesCorrupted)
            {
                GUIcommon.ShowInfo(Common_Strings.MsgArchiveFilesCorrupted);
            }
            catch (ServerIncorrectConfigException)
            {
                GUIcommon.ShowInfo(Common_Strings.MsgIncorrectConfig);
            }
            catch (Exception err)
            {
                Logger.Error(err, "");
                GUIcommon.ShowInfo(Common_Strings.MsgServerUnavailable);
            }

            return receivedObj;
        }
        void UpdateReplicationStatus(ReplicationInfo replicationInfo)
        {
            if (replicationInfo != null)
            {
                DateTime nowDate = DateTime.Now;

                if (replicationInfo.IsEnableManualReplication)
                {
                    this.ReplicationStart.IsEnabled = false;
                    this.ReplicationStop.IsEnabled = true;
                    this.RelicationStatusTxt.Text = ServerSettingsEditor_Strings.ReplicationManualEnabled;
                }
                else
                {
                    this.ReplicationStart.IsEnabled = true;
                    this.ReplicationStop.IsEnabled = false;
                    if (replicationInfo.ReplicationSheduler != null && replicationInfo.ReplicationSheduler.IsActive)
                        this.RelicationStatusTxt.Text = ServerSettingsEditor_Strings.ReplicationScheduleEnabled;
                    else
                        this.RelicationStatusTxt.Text = ServerSettingsEditor_Strings.ReplicationDeactivated;
                }

                if (replicationInfo.FirstReplicationFrameTime > TimeConstants.MinTime)
                    this.ReplicationFirstFrameTimeTxt.Text = replicationInfo.FirstReplicationFrameTime.ToLocalTime().ToString("dd MMMM yyyy HH:mm:ss");
                else
                    this.ReplicationFirstFrameTimeTxt.Text = "";
                if (replicationInfo.LastReplicationFrameTime > TimeConstants.MinTime)
                    this.ReplicationLastFrameTimeTxt.Text = replicationInfo.LastReplicationFrameTime.ToLocalTime().ToString("dd MMMM yyyy HH:mm:ss");
                else
                    this.ReplicationLastFrameTimeTxt.Text = "";

                if (replicationInfo.SaveSpeedMBytesPerSecond > 0)
                    this.ReplicationSpeedTxt.Text = string.Format("{0:0.00}", replicationInfo.SaveSpeedMBytesPerSecond / 1024.0 * 60.0 * 60.0);
                else
                    this.ReplicationSpeedTxt.Text = "";

                ReplicationGraphicsPanel.Children.Clear();
                ReplicationOtherServersGraphicsPanel.Children.Clear();
                if (replicationInfo.FirstReplicationFrameTime > TimeConstants.MinTime && replicationInfo.LastReplicationFrameTime > TimeConstants.MinTime)
                {
                    #region Draw Graphics
                    double width = 760; // графическое отображение количества дней хранения архива.
                    double height = 20;
                    string myDateTimeFormat = "dd MMMM yyyy HH:mm";
                    DateTime minDateTime = replicationInfo.FirstReplicationFrameTime;
                    DateTime maxDateTime = replicationInfo.LastReplicationFrameTime;

                    if (replicationInfo.ReplicationServerInfoMap != null)
                    {
                        foreach (var serverInfoPair in replicationInfo.ReplicationServerInfoMap)
                        {

                            if (serverInfoPair.Value != null)
                            {
                                foreach (var channel in serverInfoPair.Value.ChannelsInfo)
                                {
                                    if (channel.FirstFrameTime != null && minDateTime > channel.FirstFrameTime)
                                        minDateTime = channel.FirstFrameTime.Value;
                                    if (channel.LastFrameTime != null && maxDateTime < channel.LastFrameTime)
                                        maxDateTime = channel.LastFrameTime.Value;
                                }
                            }
                        }
                    }

                    this.ReplicationFirstFrameTime.Text = minDateTime.ToLocalTime().ToString("dd MMMM yyyy HH:mm");
                    this.ReplicationNowTime.Text = nowDate.ToString("dd MMMM yyyy HH:mm");

                    // Draw replication frame
                    {
                        // replication time progress bar
                        StackPanel stackPanel = new StackPanel();
                        stackPanel.Orientation = Orientation.Horizontal;
                        stackPanel.Margin = new Thickness(0, 2, 0, 2);

                        TimeProgress progress = new TimeProgress();
                        progress.Width = width;
                        progress.Height = height;
                        progress.ToolTip = ServerSettingsEditor_Strings.ReplicationProgressHint;
                        progress.DateTimeFormat = myDateTimeFormat;
                        progress.Init(minDateTime.ToLocalTime(), nowDate);
                        progress.SetProgress(replicationInfo.FirstReplicationFrameTime.ToLocalTime(), replicationInfo.LastReplicationFrameTime.ToLocalTime());

                        progress.ToolTip = progress.ToolTip + Environment.NewLine + ServerSettingsEditor_Strings.FirstReplicationFrameTime + " " + replicationInfo.FirstReplicationFrameTime.ToLocalTime().ToString("dd MMMM yyyy HH:mm");
                        progress.ToolTip = progress.ToolTip + Environment.NewLine + ServerSettingsEditor_Strings.LastReplicationFrameTime + " " + replicationInfo.LastReplicationFrameTime.ToLocalTime().ToString("dd MMMM yyyy HH:mm");
                        progress.ToolTip = progress.ToolTip + Environment.NewLine + ServerSettingsEditor_Strings.ReplicationDepth + (replicationInfo.LastReplicationFrameTime - replicationInfo.FirstReplicationFrameTime).TotalDays.ToString("0.0");

                        stackPanel.Children.Add(progress);

                        try
                        {
                            TextBlock tbServerName = new TextBlock()
                            {
                                VerticalAlignment = VerticalAlignment.Center,
                                TextAlignment = TextAlignment.Center,
                                Text = replicationInfo.ServerName,
                                Margin = new Thickness(4, 0, 0, 0),
                            };
                            stackPanel.Children.Add(tbServerName);
                        }
                        catch (Exception ex)
                        {
                            Logger.Error(ex, "");
                        }

                        this.ReplicationGraphicsPanel.Children.Add(stackPanel);
                    }
                    // Draw sources servers
                    if (replicationInfo.ReplicationServerInfoMap != null)
                    {
                        foreach (var serverInfoPair in replicationInfo.ReplicationServerInfoMap)
                        {
                            this.ReplicationOtherServersFirstFrameTime.Text = minDateTime.ToLocalTime().ToString("dd MMMM yyyy HH:mm");
                            this.ReplicationOtherServersNowTime.Text = nowDate.ToString("dd MMMM yyyy HH:mm");
                            DateTime fileDateTimeFirst = TimeConstants.MaxTime;
                            DateTime fileDateTimeLast = TimeConstants.MinTime;
                            if (serverInfoPair.Value != null)
                            {
                                foreach (var channel in serverInfoPair.Value.ChannelsInfo)
                                {
                                    if (channel.FirstFrameTime != null && fileDateTimeFirst > channel.FirstFrameTime)
                                        fileDateTimeFirst = channel.FirstFrameTime.Value;
                                    if (channel.LastFrameTime != null && fileDateTimeLast < channel.LastFrameTime)
                                        fileDateTimeLast = channel.LastFrameTime.Value;
                                }
                            }
                            // replication time progress bar
                            StackPanel stackPanel = new StackPanel()
                            {
                                Orientation = Orientation.Horizontal,
                                Margin = new Thickness(0, 2, 0, 2),
                            };

                            TimeProgress progress = new TimeProgress()
                            {
                                Width = width,
                                Height = height,
                                FillBrush = System.Windows.Media.Brushes.Gray,
                                ToolTip = ServerSettingsEditor_Strings.ReplicationTimeProgressHint,
                                DateTimeFormat = myDateTimeFormat,
                            };
                            progress.Init(minDateTime.ToLocalTime(), nowDate);
                            if (fileDateTimeFirst != TimeConstants.MaxTime && fileDateTimeLast != TimeConstants.MinTime)
                            {
                                progress.SetProgress(fileDateTimeFirst.ToLocalTime(), fileDateTimeLast.ToLocalTime());
                                progress.ToolTip = progress.ToolTip + Environment.NewLine + ServerSettingsEditor_Strings.ServerArchiveFirstTime + " " + fileDateTimeFirst.ToLocalTime().ToString("dd MMMM yyyy HH:mm");
                                progress.ToolTip = progress.ToolTip + Environment.NewLine + ServerSettingsEditor_Strings.ServerArchiveLastTime + " " + fileDateTimeLast.ToLocalTime().ToString("dd MMMM yyyy HH:mm");
                                progress.ToolTip = progress.ToolTip + Environment.NewLine + ServerSettingsEditor_Strings.ServerArchiveDepth + " " + (fileDateTimeLast - fileDateTimeFirst).TotalDays.ToString("0.0");
                            }

                            stackPanel.Children.Add(progress);

                            try
                            {
                                TextBlock tbServerName = new TextBlock()
                                {
                                    VerticalAlignment = VerticalAlignment.Center,
                                    TextAlignment = TextAlignment.Center,
                                };
                                if (serverInfoPair.Value != null)
                                {
                                    var server = this._commonConfig.GetServer(serverInfoPair.Key);
                                    tbServerName.Text = server.Name;
                                }
                                else
                                {
                                    tbServerName.Foreground = System.Windows.Media.Brushes.Red;
                                    tbServerName.Text = ServerSettingsEditor_Strings.ServerUnavailable;
                                }

                                tbServerName.Margin = new Thickness(4, 0, 0, 0);
                                stackPanel.Children.Add(tbServerName);
                            }
                            catch (Exception ex)
                            {
                                Logger.Error(ex, "");
                            }

                            this.ReplicationOtherServersGraphicsPanel.Children.Add(stackPanel);
                        }
                    }
                    #endregion
                }
                else
                {
                    this.ReplicationFirstFrameTime.Text = "";
                    this.ReplicationNowTime.Text = "";
                }
            }
        }
        private void rtspPort_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (_serverSettings == null)
            {
                return;
            }

            int rtspPort;
            if (int.TryParse(tbRtspPort.Text, out rtspPort) && rtspPort <= 65535 && rtspPort > 0)
            {
                _serverSettings.RtspServerSettings.Port = rtspPort;
            }
        }
        private void cbRTSPEnabled_Checked(object sender, RoutedEventArgs e)
        {
            if (_serverSettings == null)
            {
                return;
            }

            _serverSettings.RtspServerSettings.IsEnabled = true;
        }
        private void cbRTSPEnabled_Unchecked(object sender, RoutedEventArgs e)
        {
            if (_serverSettings == null)
            {
                return;
            }

            _serverSettings.RtspServerSettings.IsEnabled = false;
        }
        private void CbRTSPMjpegEnabled_OnChecked(object sender, RoutedEventArgs e)
        {

            if (_serverSettings == null)
            {
                return;
            }

            _serverSettings.RtspServerSettings.IsMjpegEnabled = true;
        }
        private void CbRTSPMjpegEnabled_OnUnchecked(object sender, RoutedEventArgs e)
        {

            if (_serverSettings == null)
            {
                return;
            }

            _serverSettings.RtspServerSettings.IsMjpegEnabled = false;
        }
        private void UpdateServerArchiveSelectBtn_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            if (_serverSettings.MelneDorEdition == MelneDorEditions.MelneDor4ch0 || _serverSettings.MelneDorEdition == MelneDorEditions.MelneDor100)
            {
                openFileDialog.DefaultExt = string.Format(".{0}", "mcupdl");
                openFileDialog.Filter = string.Format("{0} (.{1})|*.{1}", ServerSettingsEditor_Strings.UpdateFileDialogFilter, "mcupdl");
            }
            else
            {
                openFileDialog.DefaultExt = string.Format(".{0}", "mcupdw");
                openFileDialog.Filter = string.Format("{0} (.{1})|*.{1}", ServerSettingsEditor_Strings.UpdateFileDialogFilter, "mcupdw");
            }

            if (openFileDialog.ShowDialog() == true)
            {
                this.UpdateServerArchiveBox.Text = openFileDialog.FileName;
            }
        }
        private void UpdateServerStart_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(this.UpdateServerArchiveBox.Text))
            {
                GUIcommon.ShowInfo(ServerSettingsEditor_Strings.UpdateFileWasntSelected);
                return;
            }
            try
            {
                int readPortion = 1 * 1024 * 1024; // 1 mb
                byte[] readArray = new byte[readPortion];
                using (FileStream fs = new FileStream(this.UpdateServerArchiveBox.Text, FileMode.Open, FileAccess.Read))
                {
                    long fileSize = fs.Length;
                    if (fileSize < 1)
                    {
                        throw new Exception("Размер файла обновления равен нулю.");
                    }

                    string progressText = GetProgressText(0, fileSize);
                    WaitDialog dialog = null;
                    dialog = new WaitDialog(this, progressText,
                        delegate (IWaitDialogProgress host)
                        {
                            InstallUpdateOnNvr(fs, readArray, readPortion, fileSize, dialog);
                            return null;
                        });
                    dialog.Run();
                }
            }
            catch (Exception err)
            {
                Logger.Error(err, "error while update nvr server");
                GUIcommon.ShowInfo(ServerSettingsEditor_Strings.UpdateTransferError);
            }
        }
        private void InstallUpdateOnNvr(FileStream fs, byte[] readArray, int readPortion, long fileSize, WaitDialog dialog)
        {
            long totalReaded = 0;
            bool isFirstPacket = true;
            bool isLastPacket = false;
            while (!isLastPacket)
            {
                InstallUpdateRequest updateRequest = new InstallUpdateRequest(this._credentials.GetServerUrl(), this._authInfo);
                updateRequest.BytesOffset = fs.Position;
                int readed = fs.Read(readArray, 0, readPortion);
                if (readed < readPortion)
                    isLastPacket = true;
                if (readed <= 0)
                    readed = 0;
                byte[] packetArray = new byte[readed];
                Buffer.BlockCopy(readArray, 0, packetArray, 0, readed);

                updateRequest.Bytes = packetArray;
                updateRequest.IsFirstPacket = isFirstPacket;
                updateRequest.IsLastPacket = isLastPacket;

                if (isFirstPacket)
                    isFirstPacket = false;

                using (SrvRequestManager connection = new SrvRequestManager(updateRequest))
                {
                    var response = connection.Receive();
                    totalReaded += readed;
                    Invoking.InvokeIfRequired(new Action(() =>
                    {
                        string progressText = GetProgressText(totalReaded, fileSize);
                        dialog?.SetStatusText(progressText);
                    }));

                    if (response is ServerTransferComplete)
                    {
                        if (!isLastPacket)
                            continue;
                        GUIcommon.ShowInfo(ServerSettingsEditor_Strings.UpdateTransferCompleted);
                        Invoking.InvokeIfRequired(new Action(this.CloseServerSettingsEditor));
                        break;
                    }

                    GUIcommon.ShowInfo(ServerSettingsEditor_Strings.UpdateTransferError);
                    break;
                }
            }
        }
        private string GetProgressText(long totalReaded, long fileSize)
        {
            return string.Format(ServerSettingsEditor_Strings.FirmwareTransfer, totalReaded / 1024 / 1024, fileSize / 1024 / 1024);
        }
        private void UpdateNvrNetworkPanel()
        {
            this.networkInterfaceComboBox.Items.Clear();
            if (_adaptersList != null && _adaptersList.Count > 0)
            {
                foreach (var item in _adaptersList)
                {
                    this.networkInterfaceComboBox.Items.Add(item.Description + " (" + item.ServiceName + ")");
                }
                this.networkInterfaceComboBox.SelectedIndex = 0;
            }
        }
        private void networkInterfaceComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_adaptersList != null && _adaptersList.Count > 0 && this.networkInterfaceComboBox.SelectedIndex >= 0 && this.networkInterfaceComboBox.SelectedIndex < this._adaptersList.Count)
            {
                NetworkAdapterInfo adapterInfo = this._adaptersList[this.networkInterfaceComboBox.SelectedIndex];
                this.modifyMethdComboBox.SelectedIndex = -1;
                if (adapterInfo.IsDhcpEnabled != null && adapterInfo.IsDhcpEnabled == true)
                {
                    this.modifyMethdComboBox.SelectedIndex = 0;
                }
                else
                {
                    this.modifyMethdComboBox.SelectedIndex = 1;
                }
            }
            else
            {
                this.networkInterfaceComboBox.SelectedIndex = -1;
                this.modifyMethdComboBox.SelectedIndex = -1;
            }
        }
        private void modifyMethdComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_adaptersList != null)
            {
                if (_adaptersList.Count > 0 && this.networkInterfaceComboBox.SelectedIndex >= 0 && this.networkInterfaceComboBox.SelectedIndex < this._adaptersList.Count && this.modifyMethdComboBox.SelectedIndex >= 0)
                {
                    NetworkAdapterInfo adapterInfo = this._adaptersList[this.networkInterfaceComboBox.SelectedIndex];
                    if (this.modifyMethdComboBox.SelectedIndex == 0) // dhcp
                    {
                        this.ConfIpTextBox.IsEnabled = false;
                        this.ConfMaskTextBox.IsEnabled = false;
                        this.ConfDefGatewayTextBox.IsEnabled = false;
                        this.ConfDnsAdressTextBox.IsEnabled = false;
                    }
                    else // static ip
                    {
                        this.ConfIpTextBox.IsEnabled = true;
                        this.ConfMaskTextBox.IsEnabled = true;
                        this.ConfDefGatewayTextBox.IsEnabled = true;
                        this.ConfDnsAdressTextBox.IsEnabled = true;
                    }

                    if (adapterInfo.ConfIpAddresses != null && adapterInfo.ConfIpAddresses.Length > 0)
                        this.ConfIpTextBox.Text = adapterInfo.ConfIpAddresses[0];
                    else
                        this.ConfIpTextBox.Text = "";
                    if (adapterInfo.ConfIpSubnets != null && adapterInfo.ConfIpSubnets.Length > 0)
                        this.ConfMaskTextBox.Text = adapterInfo.ConfIpSubnets[0];
                    else
                        this.ConfMaskTextBox.Text = "";
                    if (adapterInfo.ConfDefaultIpGateways != null && adapterInfo.ConfDefaultIpGateways.Length > 0)
                        this.ConfDefGatewayTextBox.Text = adapterInfo.ConfDefaultIpGateways[0];
                    else
                        this.ConfDefGatewayTextBox.Text = "";
                    if (adapterInfo.ConfDnsServers != null && adapterInfo.ConfDnsServers.Length > 0)
                        this.ConfDnsAdressTextBox.Text = adapterInfo.ConfDnsServers[0];
                    else
                        this.ConfDnsAdressTextBox.Text = "";

                    if (adapterInfo.IpAddresses != null && adapterInfo.IpAddresses.Length > 0)
                        this.IpTextBox.Text = adapterInfo.IpAddresses[0];
                    else
                        this.IpTextBox.Text = "";
                    if (adapterInfo.IpSubnets != null && adapterInfo.IpSubnets.Length > 0)
                        this.MaskTextBox.Text = adapterInfo.IpSubnets[0];
                    else
                        this.MaskTextBox.Text = "";
                    if (adapterInfo.DefaultIpGateways != null && adapterInfo.DefaultIpGateways.Length > 0)
                        this.DefGatewayTextBox.Text = adapterInfo.DefaultIpGateways[0];
                    else
                        this.DefGatewayTextBox.Text = "";
                    if (adapterInfo.DnsServers != null && adapterInfo.DnsServers.Length > 0)
                        this.DnsAdressTextBox.Text = adapterInfo.DnsServers[0];
                    else
                        this.DnsAdressTextBox.Text = "";
                    if (adapterInfo.MacAddress != null && adapterInfo.MacAddress.Length > 0)
                        this.MacAdressTextBox.Text = adapterInfo.MacAddress;
                    else
                        this.MacAdressTextBox.Text = "";
                }
                else
                {
                    this.modifyMethdComboBox.SelectedIndex = -1;
                    this.ConfIpTextBox.Text = "";
                    this.ConfMaskTextBox.Text = "";
                    this.ConfDefGatewayTextBox.Text = "";
                    this.ConfDnsAdressTextBox.Text = "";
                    this.IpTextBox.Text = "";
                    this.MaskTextBox.Text = "";
                    this.DefGatewayTextBox.Text = "";
                    this.DnsAdressTextBox.Text = "";
                    this.MacAdressTextBox.Text = "";
                }
            }
        }
        private void ApplyNetworkBtn_Click(object sender, RoutedEventArgs e)
        {
            if (_adaptersList != null && _adaptersList.Count > 0 && this.networkInterfaceComboBox.SelectedIndex >= 0 && this.networkInterfaceComboBox.SelectedIndex < this._adaptersList.Count && this.modifyMethdComboBox.SelectedIndex >= 0)
            {
                bool applyIsSuccess = false;
                this.Cursor = Cursors.Wait;
                try
                {
                    NetworkAdapterInfo adapterInfo = this._adaptersList[this.networkInterfaceComboBox.SelectedIndex];
                    // deep clone
                    adapterInfo = DeepCopyHelper.DeepCopy(adapterInfo);
                    if (this.modifyMethdComboBox.SelectedIndex == 0) // dhcp
                    {
                        adapterInfo.IsDhcpEnabled = true;
                    }
                    else // static ip
                    {
                        adapterInfo.IsDhcpEnabled = false;
                        bool needFormatCheck = true; // it seems that we dont need this: may be it's required later
                        IPAddress tmpAddress;
                        if (needFormatCheck && !IPAddress.TryParse(this.ConfIpTextBox.Text.Trim(), out tmpAddress))
                        {
                            GUIcommon.ShowInfo(ServerSettingsEditor_Strings.WrongIpAddressInput);
                            return;
                        }

                        if (adapterInfo.ConfIpAddresses != null && adapterInfo.ConfIpAddresses.Length > 0)
                            adapterInfo.ConfIpAddresses[0] = this.ConfIpTextBox.Text.Trim();
                        else
                            adapterInfo.ConfIpAddresses = new string[1] { this.ConfIpTextBox.Text.Trim() };

                        if (needFormatCheck && !IPAddress.TryParse(this.ConfMaskTextBox.Text.Trim(), out tmpAddress))
                        {
                            GUIcommon.ShowInfo(ServerSettingsEditor_Strings.WrongAddressMaskInput);
                            return;
                        }

                        if (adapterInfo.ConfIpSubnets != null && adapterInfo.ConfIpSubnets.Length > 0)
                            adapterInfo.ConfIpSubnets[0] = this.ConfMaskTextBox.Text.Trim();
                        else
                            adapterInfo.ConfIpSubnets = new string[1] { this.ConfMaskTextBox.Text.Trim() };

                        if (needFormatCheck && !IPAddress.TryParse(this.ConfDefGatewayTextBox.Text.Trim(), out tmpAddress))
                        {
                            GUIcommon.ShowInfo(ServerSettingsEditor_Strings.WrongGatewayAdressInput);
                            return;
                        }

                        if (adapterInfo.ConfDefaultIpGateways != null && adapterInfo.ConfDefaultIpGateways.Length > 0)
                            adapterInfo.ConfDefaultIpGateways[0] = this.ConfDefGatewayTextBox.Text.Trim();
                        else
                            adapterInfo.ConfDefaultIpGateways = new string[1] { this.ConfDefGatewayTextBox.Text.Trim() };
                        if (adapterInfo.ConfDnsServers != null && adapterInfo.ConfDnsServers.Length > 0)
                            adapterInfo.ConfDnsServers[0] = this.ConfDnsAdressTextBox.Text.Trim();
                        else
                            adapterInfo.ConfDnsServers = new string[1] { this.ConfDnsAdressTextBox.Text.Trim() };
                    }

                    if (!GUIcommon.ConfirmDlg(ServerSettingsEditor_Strings.ApplyIpNetworkSettings))
                        return;

                    try
                    {
                        WaitDialog waitDialog = new WaitDialog(this, ConfiguratorMain_Strings.ConnectingToServer,
                            delegate (IWaitDialogProgress host)
                            {
                                return this._serverHardwareInfoProvider.ApplyNetworkAdapter(adapterInfo);
                            });
                        waitDialog.Run();
                        if (waitDialog.Result == null)
                        {
                            applyIsSuccess = true;
                            GUIcommon.ShowInfo(ServerSettingsEditor_Strings.NetworkSettingsHaveBeenApplied);
                        }
                    }
                    catch (Exception err)
                    {
                        Logger.Error(err, "");
                    }
                }
                catch (Exception err)
                {
                    Logger.Error(err, "Ошибка при приеме инфы об сетевых адаптерах.");
                }
                finally
                {
                    this.Cursor = null;
                }

                if (applyIsSuccess)
                {
                    this.CloseServerSettingsEditor();
                }
                else
                {
                    GUIcommon.ShowInfo(ServerSettingsEditor_Strings.NewNetworkInterfaceSettingsError);
                }
            }
        }
        private void NetworkRefreshButton_Click(object sender, RoutedEventArgs e)
        {
            WaitDialog waitDialog = new WaitDialog(this, ConfiguratorMain_Strings.ConnectingToServer,
                 delegate (IWaitDialogProgress host)
                 {
                     return ReceiveObj(new GetNetworkAdaptersRequest(this._credentials.GetServerUrl(), this._authInfo));
                 });
            waitDialog.Run();
            _adaptersList = waitDialog.Result as List<NetworkAdapterInfo>;

            UpdateNvrNetworkPanel();
        }
        private void UpdateNvrDriveHardwares()
        {
            this.NvrPhysicalDrives.Items.Clear();
            if (_diveHardwaresList != null && _diveHardwaresList.Count > 0)
            {
                foreach (var item in _diveHardwaresList)
                {
                    this.NvrPhysicalDrives.Items.Add(string.Format("{0} ({1})", item.Name, item.Description));
                }
                this.NvrPhysicalDrives.SelectedIndex = 0;
            }
        }
        private void NvrPhysicalDrives_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_diveHardwaresList != null && _diveHardwaresList.Count > 0 && this.NvrPhysicalDrives.SelectedIndex >= 0 && this.NvrPhysicalDrives.SelectedIndex < this._diveHardwaresList.Count)
            {
                DriveHardware drive = this._diveHardwaresList[this.NvrPhysicalDrives.SelectedIndex];
                if (drive != null && drive.Partitions != null && drive.Partitions.Count > 0)
                {
                    this._partitionsList = new ObservableCollection<DrivePartition>(drive.Partitions);

                    this.NvrLogicDrives.ItemsSource = this._partitionsList;
                }
                else
                {
                    this.NvrLogicDrives.ItemsSource = null;
                }
            }
            else
            {
                this.NvrPhysicalDrives.SelectedIndex = -1;
                this.NvrLogicDrives.ItemsSource = null;
            }
        }
        private void NvrFormatDrive_Click(object sender, RoutedEventArgs e)
        {
            if (_diveHardwaresList != null && _diveHardwaresList.Count > 0 && this.NvrPhysicalDrives.SelectedIndex >= 0 && this.NvrPhysicalDrives.SelectedIndex < this._diveHardwaresList.Count)
            {
                DriveHardware drive = this._diveHardwaresList[this.NvrPhysicalDrives.SelectedIndex];

                // check boot part && disk in use
                foreach (var partition in drive.Partitions ?? Enumerable.Empty<DrivePartition>())
                {
                    if (partition.IsBoot)
                    {
                        GUIcommon.ShowInfo(ServerSettingsEditor_Strings.NVRWrongPartitionForFormat);
                        return;
                    }
                    else if (_adSrcList != null)
                    {
                        foreach (ArchiveDriveDataSource ads in _adSrcList)
                        {
                            try
                            {
                                var addc = _serverSettings.archiveDrivesList.FirstOrDefault(x => x.DriveName.ToUpperInvariant() == partition.Mountpoint.ToUpperInvariant());
                                var databaseMustBeEnabled = addc != null && addc.EnableDatabaseOnDrive;

                                if (ads.Name != null && partition.Mountpoint != null && databaseMustBeEnabled)
                                {
                                    if (ads.Name.ToUpperInvariant() == partition.Mountpoint.ToUpperInvariant()
                                        || PathUtils.GetCorrectDriveName(partition.Mountpoint.ToUpperInvariant()) == PathUtils.GetCorrectDriveName(ads.Name.ToUpperInvariant()))
                                    {
                                        GUIcommon.ShowInfo(ServerSettingsEditor_Strings.NvrDIskInUseByMcFormatError);
                                        return;
                                    }
                                }
                            }
                            catch (Exception err)
                            {
                                Logger.Error(err, "dskdskdskkas");
                            }
                        }
                    }
                }

                WaitDialog waitDialog = new WaitDialog(this, ConfiguratorMain_Strings.ConnectingToServer,
                        delegate (IWaitDialogProgress host)
                        {
                            return this._serverHardwareInfoProvider.SetDriveHardwares(DriveHardwareRequest.SetDriveHardwaresAction.Format, drive.Name);
                        });
                waitDialog.Run();

                object response = waitDialog.Result;
                if (response is List<DriveHardware>)
                {
                    List<DriveHardware> driveHardwaresList = response as List<DriveHardware>;
                    this._diveHardwaresList = driveHardwaresList;
                    UpdateNvrDriveHardwares();

                    GUIcommon.ShowInfo(ServerSettingsEditor_Strings.NVRDriveFormatSuccess);
                    CloseServerSettingsEditor();
                }
                else
                {
                    GUIcommon.ShowInfo(ServerSettingsEditor_Strings.NVRDriveFormatError);
                }
            }
            else
            {
                GUIcommon.ShowInfo(ServerSettingsEditor_Strings.NVRDriveNotSelected);
            }
        }
        private void RestartServiceBtn_Click(object sender, RoutedEventArgs e)
        {
            WaitDialog waitDialog = new WaitDialog(this, ConfiguratorMain_Strings.ConnectingToServer,
                                    delegate (IWaitDialogProgress host)
                                    {
                                        return SrvRequestManager.ExecCommand(new NvrCommandsRequest(this._credentials.GetServerUrl(), this._authInfo,
                                                NvrCommandsRequest.CommandType.Restart));
                                    });
            waitDialog.Run();
            if (!(waitDialog.Result is Exception))
            {
                GUIcommon.ShowInfo(this, ServerSettingsEditor_Strings.ServerResetRequestSuccess);
                this.CloseServerSettingsEditor();
            }
            else
                GUIcommon.ShowInfo(ServerSettingsEditor_Strings.ServerResetRequestFailed);
        }
        private void RestartComputerBtn_Click(object sender, RoutedEventArgs e)
        {
            WaitDialog waitDialog = new WaitDialog(this, ConfiguratorMain_Strings.ConnectingToServer,
                                    delegate (IWaitDialogProgress host)
                                    {
                                        return SrvRequestManager.ExecCommand(new NvrCommandsRequest(this._credentials.GetServerUrl(), this._authInfo,
                                                NvrCommandsRequest.CommandType.Restart2));
                                    });
            waitDialog.Run();
            if (!(waitDialog.Result is Exception))
            {
                GUIcommon.ShowInfo(ServerSettingsEditor_Strings.ComputerResetRequestSuccess);
                this.CloseServerSettingsEditor();
            }
            else
                GUIcommon.ShowInfo(ServerSettingsEditor_Strings.ComputerResetRequestFailed);
        }
        private void LogsServerStart_Click(object sender, RoutedEventArgs e)
        {
            var saveFileDialog = new Microsoft.Win32.SaveFileDialog
            {
                Title = ServerSettingsEditor_Strings.LogsArchiveSaveDialogTitle,
                InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal),
                FileName = "MelneDorLogs",
                DefaultExt = ".zip",
                Filter = ServerSettingsEditor_Strings.LogsArchiveSaveDialogFilter + " (.zip)|*.zip",
            };
            if (!saveFileDialog.ShowDialog().GetValueOrDefault())
                return;
            bool logsDownloadSuccessful = false;
            try
            {
                long totalBytesSaved = 0;
                new WaitDialog(this, string.Format(ServerSettingsEditor_Strings.DownloadingErrorLogs, totalBytesSaved / 1024),
                    delegate (IWaitDialogProgress host)
                    {
                        using (SrvRequestManager transfererMngr = new SrvRequestManager(new GetLogsRequest(this._credentials.GetServerUrl(), this._authInfo, 0)))
                        {
                            object recevied = transfererMngr.Receive();
                            if (recevied == null)
                                return null;
                            using (FileStream stream = new FileStream(saveFileDialog.FileName, FileMode.Create, FileAccess.ReadWrite))
                            {
                                while (recevied != null)
                                {
                                    if (recevied is GetLogsRequest.Packet)
                                    {
                                        var packet = recevied as GetLogsRequest.Packet;
                                        if (packet.bytes != null)
                                        {
                                            totalBytesSaved += packet.bytes.LongLength;
                                            host.SetStatusText(string.Format(ServerSettingsEditor_Strings.DownloadingErrorLogs, totalBytesSaved / 1024));
                                            stream.Write(packet.bytes, 0, packet.bytes.Length);
                                        }
                                        if (packet.isLast)
                                        {
                                            logsDownloadSuccessful = true;
                                            break;
                                        }
                                    }
                                    else if (recevied is GetLogsRequest.Status && (GetLogsRequest.Status)recevied == GetLogsRequest.Status.Preparing)
                                    {
                                        host.SetStatusText(ServerSettingsEditor_Strings.ArchivingLogsProcess);
                                    }
                                    recevied = transfererMngr.Receive();
                                }
                            }
                        }
                        return null;
                    }).Run();
            }
            catch (Exception fe)
            {
                Logger.Error(fe, "Error occured while downloading logs from server");
            }
            if (logsDownloadSuccessful)
            {
                if (GUIcommon.ConfirmDlg(ServerSettingsEditor_Strings.LogsDownloadRequestSuccess))
                    System.Diagnostics.Process.Start(Path.GetDirectoryName(saveFileDialog.FileName));
            }
            else
                GUIcommon.ShowInfo(ServerSettingsEditor_Strings.LogDownloadRequestError);
        }
        private void TimeSyncBtn_Click(object sender, RoutedEventArgs e)
        {
            WaitDialog waitDialog = new WaitDialog(this, ServerSettingsEditor_Strings.GetNetworkAdaptersRequest,
            delegate (IWaitDialogProgress host)
            {
                return this.ReceiveObj(new SetOrGetTimeRequest(this._credentials.GetServerUrl(), this._authInfo, SetOrGetTimeAction.Set, DateTime.UtcNow.Ticks));
            });
            waitDialog.Run();
            _startMcTime = waitDialog.Result as McTimeStatus;
            this._startUtcNow = DateTime.UtcNow;
        }
        private void cbUpnpEnabled_Checked(object sender, RoutedEventArgs e)
        {
            if (this._serverSettings == null)
            {
                return;
            }
            this._serverSettings.IsUseUpnp = true;
        }
        private void cbUpnpEnabled_Unchecked(object sender, RoutedEventArgs e)
        {
            if (this._serverSettings == null)
            {
                return;
            }
            this._serverSettings.IsUseUpnp = false;
        }
        private void CbPortOpeningEnabled_OnChecked(object sender, RoutedEventArgs e)
        {
            if (this._serverSettings == null)
            {
                return;
            }
            this._serverSettings.IsPortOpeningEnable = true;
        }
        private void CbPortOpeningEnabled_OnUnchecked(object sender, RoutedEventArgs e)
        {
            if (this._serverSettings == null)
            {
                return;
            }
            this._serverSettings.IsPortOpeningEnable = false;
        }
        private void ClientAutoUpdateEnabled_OnClick(object sender, RoutedEventArgs e)
        {
            if (this._serverSettings == null)
            {
                return;
            }
            this._serverSettings.IsClientAutoUpdateEnabled = ClientAutoUpdateEnabled.IsChecked.GetValueOrDefault();
        }
        private void cbMulticastEnable_Checked(object sender, RoutedEventArgs e)
        {
            if (this._serverSettings == null)
            {
                return;
            }
            this._serverSettings.MulticastAllowed = true;
            cmbMulticastInterface.IsEnabled = true;
        }
        private void cbMulticastEnable_Unchecked(object sender, RoutedEventArgs e)
        {
            if (this._serverSettings == null)
            {
                return;
            }
            this._serverSettings.MulticastAllowed = false;
            cmbMulticastInterface.IsEnabled = false;
        }
        private void cmbMulticastInterface_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cmbMulticastInterface.SelectedIndex >= 0)
            {
                this._serverSettings.MulticastInterfaceMacAddress = _adaptersList[cmbMulticastInterface.SelectedIndex].MacAddress;
            }
        }
        private void GetAdaptersListFromServer(string serverUrl, AuthInfo authInfo)
        {
            WaitDialog waitDialog = new WaitDialog(this, ServerSettingsEditor_Strings.GetNetworkAdapters, delegate (IWaitDialogProgress host) { return this.ReceiveObj(new GetNetworkAdaptersRequest(serverUrl, authInfo)); });
            waitDialog.Run();

            _adaptersList = waitDialog.Result as List<NetworkAdapterInfo>;
        }
        private void FillComboBoxFromAdaptersList(ComboBox comboBox, string selectedMacAddress = "")
        {
            comboBox.Items.Clear();
            if (_adaptersList != null && _adaptersList.Count > 0)
            {
                foreach (NetworkAdapterInfo adapterInfo in _adaptersList)
                {
                    comboBox.Items.Add(adapterInfo.Description + " (" + adapterInfo.ServiceName + ")");
                }
                if (string.IsNullOrEmpty(selectedMacAddress))
                {
                    comboBox.SelectedIndex = 0;
                    return;
                }
                NetworkAdapterInfo adapterInfo1 = _adaptersList.FirstOrDefault(x => string.Equals(x.MacAddress, selectedMacAddress));
                if (adapterInfo1 != null)
                    comboBox.SelectedIndex = _adaptersList.IndexOf(adapterInfo1);
                if (comboBox.SelectedIndex < 0)
                    comboBox.SelectedIndex = 0;
            }
        }
        private void CloseServerSettingsEditor()
        {
            if (!CanBeClosedWithoutApplyingSettings())
                return;
            var window = AncestorHelper.FindAncestor<ServerSettingsWindow>(this);
            window?.Close();
        }
        void CheckTimeTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                var utcNow = DateTime.UtcNow;
                RemoteTimeBox.Text = _startMcTime == null ? "" : new DateTime(_startMcTime.UtcTicks, DateTimeKind.Utc).AddTicks((utcNow - _startUtcNow).Ticks).ToLocalTime().ToString(DateFormats.FullDateTime);
                LocalTimeBox.Text = utcNow.ToLocalTime().ToString(DateFormats.FullDateTime);
            }
            catch (Exception err)
            {
                Logger.Error(err, "nvrsdolsososdo");
            }
        }
        private void cbAllowMobileClients_Checked(object sender, RoutedEventArgs e)
        {
            if (this._serverSettings == null)
            {
                return;
            }
            this._serverSettings.GatewaySettings.ForbidGateway = false;
        }
        private void cbAllowMobileClients_Unchecked(object sender, RoutedEventArgs e)
        {
            if (this._serverSettings == null)
            {
                return;
            }
            this._serverSettings.GatewaySettings.ForbidGateway = true;
        }
		/// <summary>
		/// InitializeComponent
		/// </summary>
		[GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
		[DebuggerNonUserCodeAttribute()]
		public void InitializeComponent() {
			if (_contentLoaded) {
				return;
			}
			_contentLoaded = true;
			System.Uri resourceLocater = new System.Uri("/LtvGorizontConfigurator;component/src/tabservers/serversettingseditor.xaml", System.UriKind.Relative);
			
			#line 1 "..\..\..\TabServers\ServerSettingsEditor.xaml"
			System.Windows.Application.LoadComponent(this, resourceLocater);
			
			#line default
			Configurator.Common.CarriedViewConnections.Connect(this, "Tabs", "ArchiveOptionsTab", "LvDrives",
				"lvDrivesErrorsTxt", "lvDrivesFixErrorInfoTxt", "bEditNetworkDriveSettings", "TabNetworkSettings",
				"pnSslPortSettings", "tbSslPort", "cbPortOpeningEnabled", "cbUpnpEnabled", "cbRTSPEnabled", "tbRtspPort",
				"cbRTSPMjpegEnabled", "OnvifServerEnabledCheckBox", "OnvifServerPasswordBox", "cbMulticastEnable",
				"cmbMulticastInterface", "CbAllowMobileClients", "MobileServerExtraSettings", "NvrSettingsTab", "NvrUpdatePanel",
				"UpdateServerArchiveBox", "UpdateServerArchiveSelectBtn", "UpdateServerStart", "NvrNetwrokPanel",
				"networkInterfaceComboBox", "NetworkRefreshButton", "IpTextBox", "MaskTextBox", "DefGatewayTextBox",
				"DnsAdressTextBox", "MacAdressTextBox", "modifyMethdComboBox", "ConfIpTextBox", "ConfMaskTextBox",
				"ConfDefGatewayTextBox", "ConfDnsAdressTextBox", "ApplyNetworkBtn", "NvrDrivesHardwarePanel", "NvrPhysicalDrives",
				"NvrFormatDrive", "NvrLogicDrives", "NvrTimePanel", "RemoteTimeBox", "LocalTimeBox", "TimeSyncBtn",
				"NvrOtherPanel", "RestartServiceBtn", "RestartComputerBtn", "LogsServerStart", "ReplicationTab",
				"ReplicationPanel", "RelicationStatusTxt", "ReplicationSpeedTxt", "ReplicationStart", "ReplicationStop",
				"ReplicationRefresh", "ReplicationFirstFrameTime", "ReplicationNowTime", "ReplicationGraphicsPanel",
				"ReplicationFirstFrameTimeTxt", "ReplicationLastFrameTimeTxt", "ReplicationOtherServersFirstFrameTime",
				"ReplicationOtherServersNowTime", "ReplicationOtherServersGraphicsPanel", "WatchdogSettingsTab",
				"WatchdogSettingsView", "OtherSettings", "ClientAutoUpdate", "ClientUpdateAvailabilityStatus",
				"ClientAutoUpdateEnabled", "BApplyConfig");
			#line hidden
		}
		
		[GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
		[DebuggerNonUserCodeAttribute()]
		internal System.Delegate _CreateDelegate(System.Type delegateType, string handler) {
			return System.Delegate.CreateDelegate(delegateType, this, handler);
		}
		
		[GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
		[DebuggerNonUserCodeAttribute()]
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
			switch (connectionId)
			{
			case 1:
			this.Tabs = ((GUISDK.TabControlEx)(target));
			return;
			case 2:
			this.ArchiveOptionsTab = ((System.Windows.Controls.TabItem)(target));
			return;
			case 3:
			this.LvDrives = ((System.Windows.Controls.DataGrid)(target));
			return;
			case 4:
			this.lvDrivesErrorsTxt = ((System.Windows.Controls.TextBlock)(target));
			return;
			case 5:
			this.lvDrivesFixErrorInfoTxt = ((System.Windows.Controls.TextBlock)(target));
			return;
			case 6:
			this.bEditNetworkDriveSettings = ((System.Windows.Controls.Button)(target));
			
			#line 73 "..\..\..\TabServers\ServerSettingsEditor.xaml"
			this.bEditNetworkDriveSettings.Click += new System.Windows.RoutedEventHandler(this.bEditNetworkDriveSettings_Click);
			
			#line default
			#line hidden
			return;
			case 7:
			this.TabNetworkSettings = ((System.Windows.Controls.TabItem)(target));
			return;
			case 8:
			this.pnSslPortSettings = ((System.Windows.Controls.StackPanel)(target));
			return;
			case 9:
			this.tbSslPort = ((System.Windows.Controls.TextBlock)(target));
			return;
			case 10:
			this.cbPortOpeningEnabled = ((System.Windows.Controls.CheckBox)(target));
			
			#line 96 "..\..\..\TabServers\ServerSettingsEditor.xaml"
			this.cbPortOpeningEnabled.Checked += new System.Windows.RoutedEventHandler(this.CbPortOpeningEnabled_OnChecked);
			
			#line default
			#line hidden
			
			#line 97 "..\..\..\TabServers\ServerSettingsEditor.xaml"
			this.cbPortOpeningEnabled.Unchecked += new System.Windows.RoutedEventHandler(this.CbPortOpeningEnabled_OnUnchecked);
			
			#line default
			#line hidden
			return;
			case 11:
			this.cbUpnpEnabled = ((System.Windows.Controls.CheckBox)(target));
			
			#line 102 "..\..\..\TabServers\ServerSettingsEditor.xaml"
			this.cbUpnpEnabled.Checked += new System.Windows.RoutedEventHandler(this.cbUpnpEnabled_Checked);
			
			#line default
			#line hidden
			
			#line 103 "..\..\..\TabServers\ServerSettingsEditor.xaml"
			this.cbUpnpEnabled.Unchecked += new System.Windows.RoutedEventHandler(this.cbUpnpEnabled_Unchecked);
			
			#line default
			#line hidden
			return;
			case 12:
			this.cbRTSPEnabled = ((System.Windows.Controls.CheckBox)(target));
			
			#line 123 "..\..\..\TabServers\ServerSettingsEditor.xaml"
			this.cbRTSPEnabled.Checked += new System.Windows.RoutedEventHandler(this.cbRTSPEnabled_Checked);
			
			#line default
			#line hidden
			
			#line 124 "..\..\..\TabServers\ServerSettingsEditor.xaml"
			this.cbRTSPEnabled.Unchecked += new System.Windows.RoutedEventHandler(this.cbRTSPEnabled_Unchecked);
			
			#line default
			#line hidden
			return;
			case 13:
			this.tbRtspPort = ((Gardalor.GUI.FilteredTextBox)(target));
			
			#line 128 "..\..\..\TabServers\ServerSettingsEditor.xaml"
			this.tbRtspPort.TextChanged += new System.Windows.Controls.TextChangedEventHandler(this.rtspPort_TextChanged);
			
			#line default
			#line hidden
			return;
			case 14:
			this.cbRTSPMjpegEnabled = ((System.Windows.Controls.CheckBox)(target));
			
			#line 140 "..\..\..\TabServers\ServerSettingsEditor.xaml"
			this.cbRTSPMjpegEnabled.Checked += new System.Windows.RoutedEventHandler(this.CbRTSPMjpegEnabled_OnChecked);
			
			#line default
			#line hidden
			
			#line 141 "..\..\..\TabServers\ServerSettingsEditor.xaml"
			this.cbRTSPMjpegEnabled.Unchecked += new System.Windows.RoutedEventHandler(this.CbRTSPMjpegEnabled_OnUnchecked);
			
			#line default
			#line hidden
			return;
			case 15:
			this.OnvifServerEnabledCheckBox = ((System.Windows.Controls.CheckBox)(target));
			return;
			case 16:
			this.OnvifServerPasswordBox = ((GUISDK.Controls.PasswordBoxWithHint)(target));
			return;
			case 17:
			this.cbMulticastEnable = ((System.Windows.Controls.CheckBox)(target));
			
			#line 151 "..\..\..\TabServers\ServerSettingsEditor.xaml"
			this.cbMulticastEnable.Checked += new System.Windows.RoutedEventHandler(this.cbMulticastEnable_Checked);
			
			#line default
			#line hidden
			
			#line 152 "..\..\..\TabServers\ServerSettingsEditor.xaml"
			this.cbMulticastEnable.Unchecked += new System.Windows.RoutedEventHandler(this.cbMulticastEnable_Unchecked);
			
			#line default
			#line hidden
			return;
			case 18:
			this.cmbMulticastInterface = ((System.Windows.Controls.ComboBox)(target));
			
			#line 156 "..\..\..\TabServers\ServerSettingsEditor.xaml"
			this.cmbMulticastInterface.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.cmbMulticastInterface_SelectionChanged);
			
			#line default
			#line hidden
			return;
			case 19:
			this.CbAllowMobileClients = ((GUISDK.Controls.NullableCheckBox)(target));
			
			#line 160 "..\..\..\TabServers\ServerSettingsEditor.xaml"
			this.CbAllowMobileClients.Checked += new System.Windows.RoutedEventHandler(this.cbAllowMobileClients_Checked);
			
			#line default
			#line hidden
			
			#line 161 "..\..\..\TabServers\ServerSettingsEditor.xaml"
			this.CbAllowMobileClients.Unchecked += new System.Windows.RoutedEventHandler(this.cbAllowMobileClients_Unchecked);
			
			#line default
			#line hidden
			return;
			case 20:
			this.MobileServerExtraSettings = ((Configurator.TabServers.MobileServerExtraSettings)(target));
			return;
			case 21:
			this.NvrSettingsTab = ((System.Windows.Controls.TabItem)(target));
			return;
			case 22:
			this.NvrUpdatePanel = ((System.Windows.Controls.StackPanel)(target));
			return;
			case 23:
			this.UpdateServerArchiveBox = ((System.Windows.Controls.TextBox)(target));
			return;
			case 24:
			this.UpdateServerArchiveSelectBtn = ((System.Windows.Controls.Button)(target));
			
			#line 184 "..\..\..\TabServers\ServerSettingsEditor.xaml"
			this.UpdateServerArchiveSelectBtn.Click += new System.Windows.RoutedEventHandler(this.UpdateServerArchiveSelectBtn_Click);
			
			#line default
			#line hidden
			return;
			case 25:
			this.UpdateServerStart = ((System.Windows.Controls.Button)(target));
			
			#line 186 "..\..\..\TabServers\ServerSettingsEditor.xaml"
			this.UpdateServerStart.Click += new System.Windows.RoutedEventHandler(this.UpdateServerStart_Click);
			
			#line default
			#line hidden
			return;
			case 26:
			this.NvrNetwrokPanel = ((System.Windows.Controls.StackPanel)(target));
			return;
			case 27:
			this.networkInterfaceComboBox = ((System.Windows.Controls.ComboBox)(target));
			
			#line 196 "..\..\..\TabServers\ServerSettingsEditor.xaml"
			this.networkInterfaceComboBox.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.networkInterfaceComboBox_SelectionChanged);
			
			#line default
			#line hidden
			return;
			case 28:
			this.NetworkRefreshButton = ((System.Windows.Controls.Button)(target));
			
			#line 200 "..\..\..\TabServers\ServerSettingsEditor.xaml"
			this.NetworkRefreshButton.Click += new System.Windows.RoutedEventHandler(this.NetworkRefreshButton_Click);
			
			#line default
			#line hidden
			return;
			case 29:
			this.IpTextBox = ((System.Windows.Controls.TextBox)(target));
			return;
			case 30:
			this.MaskTextBox = ((System.Windows.Controls.TextBox)(target));
			return;
			case 31:
			this.DefGatewayTextBox = ((System.Windows.Controls.TextBox)(target));
			return;
			case 32:
			this.DnsAdressTextBox = ((System.Windows.Controls.TextBox)(target));
			return;
			case 33:
			this.MacAdressTextBox = ((System.Windows.Controls.TextBox)(target));
			return;
			case 34:
			this.modifyMethdComboBox = ((System.Windows.Controls.ComboBox)(target));
			
			#line 205 "..\..\..\TabServers\ServerSettingsEditor.xaml"
			this.modifyMethdComboBox.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.modifyMethdComboBox_SelectionChanged);
			
			#line default
			#line hidden
			return;
			case 35:
			this.ConfIpTextBox = ((System.Windows.Controls.TextBox)(target));
			return;
			case 36:
			this.ConfMaskTextBox = ((System.Windows.Controls.TextBox)(target));
			return;
			case 37:
			this.ConfDefGatewayTextBox = ((System.Windows.Controls.TextBox)(target));
			return;
			case 38:
			this.ConfDnsAdressTextBox = ((System.Windows.Controls.TextBox)(target));
			return;
			case 39:
			this.ApplyNetworkBtn = ((System.Windows.Controls.Button)(target));
			
			#line 212 "..\..\..\TabServers\ServerSettingsEditor.xaml"
			this.ApplyNetworkBtn.Click += new System.Windows.RoutedEventHandler(this.ApplyNetworkBtn_Click);
			
			#line default
			#line hidden
			return;
			case 40:
			this.NvrDrivesHardwarePanel = ((System.Windows.Controls.StackPanel)(target));
			return;
			case 41:
			this.NvrPhysicalDrives = ((System.Windows.Controls.DataGrid)(target));
			
			#line 218 "..\..\..\TabServers\ServerSettingsEditor.xaml"
			this.NvrPhysicalDrives.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.NvrPhysicalDrives_SelectionChanged);
			
			#line default
			#line hidden
			return;
			case 42:
			this.NvrFormatDrive = ((System.Windows.Controls.Button)(target));
			
			#line 221 "..\..\..\TabServers\ServerSettingsEditor.xaml"
			this.NvrFormatDrive.Click += new System.Windows.RoutedEventHandler(this.NvrFormatDrive_Click);
			
			#line default
			#line hidden
			return;
			case 43:
			this.NvrLogicDrives = ((System.Windows.Controls.DataGrid)(target));
			return;
			case 44:
			this.NvrTimePanel = ((System.Windows.Controls.StackPanel)(target));
			return;
			case 45:
			this.RemoteTimeBox = ((System.Windows.Controls.TextBox)(target));
			return;
			case 46:
			this.LocalTimeBox = ((System.Windows.Controls.TextBox)(target));
			return;
			case 47:
			this.TimeSyncBtn = ((System.Windows.Controls.Button)(target));
			
			#line 232 "..\..\..\TabServers\ServerSettingsEditor.xaml"
			this.TimeSyncBtn.Click += new System.Windows.RoutedEventHandler(this.TimeSyncBtn_Click);
			
			#line default
			#line hidden
			return;
			case 48:
			this.NvrOtherPanel = ((System.Windows.Controls.StackPanel)(target));
			return;
			case 49:
			this.RestartServiceBtn = ((System.Windows.Controls.Button)(target));
			
			#line 240 "..\..\..\TabServers\ServerSettingsEditor.xaml"
			this.RestartServiceBtn.Click += new System.Windows.RoutedEventHandler(this.RestartServiceBtn_Click);
			
			#line default
			#line hidden
			return;
			case 50:
			this.RestartComputerBtn = ((System.Windows.Controls.Button)(target));
			
			#line 246 "..\..\..\TabServers\ServerSettingsEditor.xaml"
			this.RestartComputerBtn.Click += new System.Windows.RoutedEventHandler(this.RestartComputerBtn_Click);
			
			#line default
			#line hidden
			return;
			case 51:
			this.LogsServerStart = ((System.Windows.Controls.Button)(target));
			
			#line 255 "..\..\..\TabServers\ServerSettingsEditor.xaml"
			this.LogsServerStart.Click += new System.Windows.RoutedEventHandler(this.LogsServerStart_Click);
			
			#line default
			#line hidden
			return;
			case 52:
			this.ReplicationTab = ((System.Windows.Controls.TabItem)(target));
			return;
			case 53:
			this.ReplicationPanel = ((System.Windows.Controls.StackPanel)(target));
			return;
			case 54:
			this.RelicationStatusTxt = ((System.Windows.Controls.TextBlock)(target));
			return;
			case 55:
			this.ReplicationSpeedTxt = ((System.Windows.Controls.TextBlock)(target));
			return;
			case 56:
			this.ReplicationStart = ((System.Windows.Controls.Button)(target));
			
			#line 270 "..\..\..\TabServers\ServerSettingsEditor.xaml"
			this.ReplicationStart.Click += new System.Windows.RoutedEventHandler(this.ReplicationStart_Click);
			
			#line default
			#line hidden
			return;
			case 57:
			this.ReplicationStop = ((System.Windows.Controls.Button)(target));
			
			#line 271 "..\..\..\TabServers\ServerSettingsEditor.xaml"
			this.ReplicationStop.Click += new System.Windows.RoutedEventHandler(this.ReplicationStop_Click);
			
			#line default
			#line hidden
			return;
			case 58:
			this.ReplicationRefresh = ((System.Windows.Controls.Button)(target));
			
			#line 272 "..\..\..\TabServers\ServerSettingsEditor.xaml"
			this.ReplicationRefresh.Click += new System.Windows.RoutedEventHandler(this.ReplicationRefresh_Click);
			
			#line default
			#line hidden
			return;
			case 59:
			this.ReplicationFirstFrameTime = ((System.Windows.Controls.TextBlock)(target));
			return;
			case 60:
			this.ReplicationNowTime = ((System.Windows.Controls.TextBlock)(target));
			return;
			case 61:
			this.ReplicationGraphicsPanel = ((System.Windows.Controls.StackPanel)(target));
			return;
			case 62:
			this.ReplicationFirstFrameTimeTxt = ((System.Windows.Controls.TextBlock)(target));
			return;
			case 63:
			this.ReplicationLastFrameTimeTxt = ((System.Windows.Controls.TextBlock)(target));
			return;
			case 64:
			this.ReplicationOtherServersFirstFrameTime = ((System.Windows.Controls.TextBlock)(target));
			return;
			case 65:
			this.ReplicationOtherServersNowTime = ((System.Windows.Controls.TextBlock)(target));
			return;
			case 66:
			this.ReplicationOtherServersGraphicsPanel = ((System.Windows.Controls.StackPanel)(target));
			return;
			case 67:
			this.WatchdogSettingsTab = ((System.Windows.Controls.TabItem)(target));
			return;
			case 68:
			this.WatchdogSettingsView = ((Configurator.TabServers.WatchdogSettings.WatchdogSettingsView)(target));
			return;
			case 69:
			this.OtherSettings = ((System.Windows.Controls.TabItem)(target));
			return;
			case 70:
			this.ClientAutoUpdate = ((System.Windows.Controls.StackPanel)(target));
			return;
			case 71:
			this.ClientUpdateAvailabilityStatus = ((System.Windows.Controls.TextBlock)(target));
			return;
			case 72:
			this.ClientAutoUpdateEnabled = ((System.Windows.Controls.CheckBox)(target));
			
			#line 294 "..\..\..\TabServers\ServerSettingsEditor.xaml"
			this.ClientAutoUpdateEnabled.Click += new System.Windows.RoutedEventHandler(this.ClientAutoUpdateEnabled_OnClick);
			
			#line default
			#line hidden
			return;
			case 73:
			this.BApplyConfig = ((System.Windows.Controls.Button)(target));
			
			#line 300 "..\..\..\TabServers\ServerSettingsEditor.xaml"
			this.BApplyConfig.Click += new System.Windows.RoutedEventHandler(this.bApplyConfig_Click);
			
			#line default
			#line hidden
			return;
			}
			this._contentLoaded = true;
		}
    }
}
