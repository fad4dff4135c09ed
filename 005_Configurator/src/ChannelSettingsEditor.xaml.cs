/*
 * Edits a channel's settings in a WPF user control. InitializeComponent loads the XAML view as the
 * control's content, fills the hand-declared control fields by name through reflection, and then
 * attaches every event handler, so it must run before any handler or field of the view is used.
 * The stream-size check and the changed-stream warning work on the tested channel state. The
 * port-check interfaces are met by forwarding to the editor's own port members. The channel those
 * interfaces pass in is ignored.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.IO.Packaging;
using System.Net.Http;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using Gardalor;
using Gardalor.Config;
using Gardalor.GUI;
using Gardalor.GUI.BalloonTips;
using Configurator.TabCameras.NetworkPortsSetup;
using Configurator.TabCameras.NetworkPortsSetup.Model;
using static Gardalor.GUI.RtViewerInitParams;
using Gardalor.GUI.Sound;
using Gardalor.IpDevices;
using CommonTools;
using Configurator.Diagnostic;
using Configurator.Diagnostic.StatisticCollector;
using Configurator.Diagnostic.StatisticCollector.View;
using Configurator.TabCameras;
using OutputSoundTransmiter = Gardalor.GUI.Sound.OutputSoundTransmitter;
using Point = System.Windows.Point;
using Rectangle = System.Windows.Shapes.Rectangle;
using Localization;
using System.Reflection;
using System.Windows.Markup;
using GUI = Configurator.TabCameras.TabArchive;
using ConnectionStatusView = Configurator.Diagnostic.ConnectionStatus.ConnectionStatusView;
using PerspectiveSettingsEditor = Configurator.TabCameras.TabAnalyze.Perspective.PerspectiveSettingsEditor;
using SoundDetectorSettigsEditor = Configurator.TabCameras.TabAnalyze.SoundDetectorSettigsEditor;
namespace Configurator
{
	/// <summary>
	///     Логика взаимодействия для ChannelSettingsEditor.xaml
	/// </summary>
	internal partial class ChannelSettingsEditor : UserControl, IFrameDecodingServiceOwner, IDisposable, INetworkPortAvailabilityCheckerFactory, INetworkPortsDescriptionsProvider, IPingSenderFactory
	{
		/// <summary>
		/// Live previews of the main and alternative streams, each with its own init parameters
		/// below.
		/// </summary>
		private RtViewer _channelMainPreview;
		private RtViewer _channelAltPreview;
		private ChannelStreamTypes _soundStreamType;
		private MainConfiguratorRtViewerInitParams _mainConfiguratorRtViewerInitParams;
		private AltConfiguratorRtViewerInitParams _altConfiguratorRtViewerInitParams;

		private SecChannel _chDef;
		private CommonConfig _cmnConf;
		private readonly Window _logWnd;
		private ObservableCollection<MDZoneDef> _zones;
		private DispatcherTimer _checkResolutionTimer;
		private DispatcherTimer _closeTooltipTimer;
		private bool _forbidClear;
		private readonly OutputSoundTransmiter _outputSoundTransmiter;
		private bool _panoramicModeChangeSupports;

		public Diagnostic.DeviceDiagnoster Diagnoster { get; }

		/// <summary>
		/// A public delegate field rather than an event, so any holder can replace or clear the
		/// whole handler list by assignment.
		/// </summary>
		public EventHandler RefreshDelegate;

		private bool _allowShowImportantTooltips;

		private Button _connectionSettingTooltipBtn;
		private Button _connectionSettingTooltipCancelBtn;

		/// <summary>
		/// Static, so once set the choice holds for every editor instance in the process, not only
		/// for this channel.
		/// </summary>
		public static bool ShowChangedStreamSettingsWarningDontShowAgain;
		private ConfiguratorServerInfo _configuratorServerInfo;

		/// <summary>
		/// InitializeComponent joins this event to _portsDescriptionsChanged, so raising it also
		/// reaches handlers added through INetworkPortsDescriptionsProvider.
		/// </summary>
		public event EventHandler PortsDescriptionsChanged;

		private readonly bool _disableConfiguratorWarnings;

		public ObservableCollection<string> DevBrandNamesList { get; set; }

		public ObservableCollection<VideoStreamFormats> StreamMainFormatsList
		{
			get { return _streamMainFormatsList; }
			set { _streamMainFormatsList = value; }
		}

		public ObservableCollection<VideoStreamFormats> StreamAltFormatsList
		{
			get { return _streamAltFormatsList; }
			set { _streamAltFormatsList = value; }
		}

		private bool _shouldOpenUnsopportedCameraHelpWindow;
		private IConfiguratorBehaviour _behaviour;
		public FrameDecodingService FrameDecodingService { get; }

		/// <summary>
		/// Controls of the view, filled by InitializeComponent. A field is found only when its name
		/// matches an x:Name in the view exactly, case included, so TbIp and TbIP are separate
		/// lookups. A field with no match stays null, and the handler wiring that follows would
		/// then throw on it.
		/// </summary>
		private ChannelSettingsEditor ChannelSettingsEditorView;
		private StackPanel MainStackPanel;
		private Expander ExpConSettings;
		private Label LIp;
		private TextBox TbIp;
		private Button BSetupNetworkPorts;
		private TextBox TpLogin;
		private CheckBox ChbConnectViaServer;
		/// <summary>
		/// Internal fields count as NonPublic under reflection, so ViewFields includes them and
		/// they are filled like the private ones.
		/// </summary>
		internal Popup PopupUnsupportedCameraHelp;
		private Label LDevBrandName;
		private EditableComboBox CbDevBrandName;
		private StackPanel SpVideoServerSettings;
		private CheckBox CbIsMultiChannelServer;
		private TextBox ChannelNumTxt;
		private StackPanel SpDeviceArchiveSettings;
		private CheckBox CbIsUseDeviceArchive;
		private CheckBox CbDeviceArchiveSynchronization;
		private CheckBox CbSdVideoCorrectionEnabled;
		private CheckBox CbSdVideoStabilizationEnabled;
		private CheckBox CbIsOnlyRegistratorChannel;
		private StackPanel SpPanoramicSettings;
		private CheckBox CbPanoramicCamera;
		private DockPanel DpPanoramaMode;
		private ComboBox CbPanoramaMode;
		private StackPanel SpAreaNum;
		private TextBox TbAreaNum;
		private Label LDevModelNames;
		private EditableComboBox CbDevModelNames;
		private CheckBox ChbIsSoundOn;
		private AnimatedImage AiSoundWave;
		private CheckBox ChbIsSoundTransmitOn;
		private LockableToggleButton BTransmitSound;
		private TextBlock BTransmitSoundCaption;
		private Button BTransmitSoundPopupMenu;
		internal CheckBox ChbIsPtz;
		private StackPanel SpIo;
		private CheckBox ChbIsIoOn;
		private Button BTestIo;
		private Button BAdjustWasher;
		private Button BOpenInBrowser;
		private Button BChangeCameraSettings;
		private CheckBox CheckBoxIsIpv6Enabled;
		private Expander ExpDataFlowSettings;
		private WrapPanel WpStreamTypeSettings;
		private ComboBox CbStreamTypes;
		private CheckBox ChbUseAltStream;
		private Button BStreamQuery;
		private Button BStop;
		private CheckBox UsePing;
		private Button BCamLog;
		private Button BCamHelp;
		private TextBlock TbMainStreamLabel;
		private Border BorderChannelMainPreview;
		private TextBlock TbMainConType;
		private ComboBox CbStreamFormats;
		private Button MainStreamVideoOptionsBtn;
		private StackPanel SpAlternative;
		private Border BorderChannelAltPreview;
		private TextBlock TbAltConType;
		private ComboBox CbAltStreamFormats;
		private Button AltStreamVideoOptionsBtn;
		private Slider SoundSlider;
		private Image SoundImg;
		private ConnectionStatusView ConnectionStatusView;
		private StatisticView StatisticView;
		private Expander ExpRecArchiveSettings;
		private CheckBox ChbArcEnabled;
		private ComboBox CbArchiveStreamTypes;
		private CheckBox AllowChangeArchiveStreamCheckBox;
		private RadioButton RbArcRecTypeAlways;
		private RadioButton RecordByScheduleRb;
		private Button ConfigureRecordByScheduleBtn;
		private CheckBox FilterFpsCheckBox;
		private Label FilterFpsMjpegTextBox;
		private Label FilterFpsH264TextBox;
		private Slider SlArcPreDmRecTime;
		private Slider SlArcPostDmRecTime;
		private CheckBox ChbSoundRecEnabled;
		internal GUI.DayAndHourSetter MinDeepnessEditor;
		private GUI.DayAndHourSetter MaxDeepnessEditor;
		private StackPanel ArchiveThinningPanel;
		private CheckBox CheckBoxArchiveThinningEnabled;
		private ArchiveThinningLayerSettingsEditor ArchiveThinningLayerSettingsEditor1;
		private HelpButtonControl ArchiveThinningH264HelpButton;
		private ArchiveThinningLayerSettingsEditor ArchiveThinningLayerSettingsEditor2;
		private Expander ExpAnalyzeSetting;
		private WrapPanel WpAnalyseStreamType;
		private ComboBox CbAnalyseStreamTypes;
		private CheckBox CbSoundDetector;
		private WrapPanel WpSoundDetector;
		private SoundDetectorSettigsEditor SoundDetectorEditor;
		private Separator SepSoundDetector;
		private CheckBox ChbMDenabled;
		private Button BmDtest;
		private CheckBox ChbCamMDenabled;
		private RadioButton RbMdBasicConfigMode;
		private RadioButton RbMdExpertConfigMode;
		private Button BSetupMdObjMinSize;
		private Slider SlMinMOwidth;
		private Slider SlMinMOheight;
		private RadioButton DetectOptimizedRb;
		private CheckBox DetectOptimizedIFrameOnly;
		private RadioButton DetectFpsRb;
		private Button BAddMdZone;
		private Button BDelDmZone;
		private EditableListBox LbZones;
		private MdZoneEditor ZoneEditor;
		private Separator SepMotionDetector;
		private CheckBox CbPerspectiveEditor;
		private WrapPanel WpPerspectiveSettings;
		private PerspectiveSettingsEditor PerspectiveEditor;
		private Separator SepPerspective;
		private WrapPanel WpFaceDetector;
		internal CheckBox ChbIsFaceDetectorEnabled;
		private WrapPanel WpFaceDetectorSettings;
		private Separator SepFaceDetector;
		private WrapPanel WpInteractiveSearch;
		internal CheckBox CbInteractiveSearchEnabled;
		private StackPanel SpIndexMotionObject;
		private CheckBox CbIndexatorEnabled;
		private Slider SlMinIxObjWidth;
		private Slider SlMinIxObjHeight;
		private Button BSetupIxObjMinSize;
		private Slider SlMaxIxObjWidth;
		private Slider SlMaxIxObjHeight;
		private Button BSetupIxObjMaxSize;
		private Label LbCameraPositionsTitle;
		private ComboBox CbCameraPositions;
		private Separator SepIndexMotionObject;
		private WrapPanel WpUseAnalystsPlugins;
		private CheckBox CbUseAnalystsPlugins;
		private GroupBox GbUseAnalystsPlugins;
		private ListBox LbAnalystList;
		private Expander ExpTours;
		private ToursControl ToursControl;
		private Expander ExpSheduler;
		private ScheduledTasksControl StcTasks;
		private Expander ExpEventProcessorsSettings;
		private ListBox LbEventProcessorsList;
		private Expander ExpScenarySettings;
		private ScenarioControl ScScenarios;
		private ComboBox CbTimeZones;
		private BalloonTip ConnectionSettingToolTip;

		/// <summary>
		/// Named controls of the view that the slices use and the list above does not declare (the connection fields
		/// checked for changes, the perspective switch under its older name, the sound detectors' list).
		/// </summary>
		private TextBox TbIP;
		private TextBox TbHttpPort;
		private TextBox TbhttpsPort;
		private TextBox TbRtspPort;
		private Button BrowseBtn;
		private TextBox TbUser;
		private TextBox TbPass;
		private ComboBox CBConnectionType;
		private CheckBox CbFoceSplitStreams;
		private ComboBox CbModel;
		private TextBox TbMainStreamQueryString;
		private TextBox TbAltStreamQueryString;
		private CheckBox cbPespectiveEditor;
		private ListBox LbSoundDetectors;

		/// <summary>
		/// Set on the first call to InitializeComponent, so a second call returns at once and
		/// neither reloads the view nor attaches every handler a second time.
		/// </summary>
		private bool _contentLoaded;

		/// <summary>
		/// Loads the view. ChannelSettingsEditor.xaml has no x:Class (its named controls are declared above by hand,
		/// and the markup compiler would declare them a second time): the view is loaded as this control's content,
		/// each field gets the control of its name, and the handlers the slices name are joined here.
		/// </summary>
		public void InitializeComponent()
		{
			if (_contentLoaded)
			{
				return;
			}
			_contentLoaded = true;
			var view = (FrameworkElement)Application.LoadComponent(new Uri("/LtvGorizontConfigurator;component/src/channelsettingseditor.xaml", UriKind.Relative));
			Content = view;
			ChannelSettingsEditorView = this;
			var fields = ViewFields;
			for (var i = 0; i < fields.Length; i++)
			{
				var control = view.FindName(fields[i].Name);
				if (control != null)
				{
					((IComponentConnector)this).Connect(i, control);
				}
			}

			DataContextChanged += UserControl_DataContextChanged;
			PortsDescriptionsChanged += (s, e) => _portsDescriptionsChanged?.Invoke();
			ExpConSettings.KeyDown += expConSettings_KeyDown;
			TbIp.TextChanged += TbIp_OnTextChanged;
			TbIp.GotFocus += tbIp_GotFocus;
			TbIp.LostFocus += tbIp_LostFocus;
			TbIp.SourceUpdated += tbIp_SourceUpdated;
			TpLogin.SourceUpdated += loginTextBox_SourceUpdated;
			TbPass.SourceUpdated += passwordBox_SourceUpdated;
			BSetupNetworkPorts.Click += bSetupNetworkPorts_Click;
			PopupUnsupportedCameraHelp.MouseEnter += PopupUnsupportedCameraHelp_OnMouseEnter;
			CbDevBrandName.SelectionChanged += cbDevBrandName_SelectionChanged;
			CbDevBrandName.DropDownOpened += CamerasComboBox_OnDropDownOpened;
			CbDevBrandName.DropDownClosed += CbDevBrandName_OnDropDownClosed;
			CbDevModelNames.DropDownOpened += CamerasComboBox_OnDropDownOpened;
			CbDevModelNames.DropDownClosed += CbDevModelNames_OnDropDownClosed;
			CbModel.DropDownOpened += cbCamera_DropDownOpened;
			CbIsMultiChannelServer.Click += CbIsMultiChannelServer_OnClick;
			ChannelNumTxt.TextChanged += ChannelNumTxt_OnTextChanged;
			CbIsUseDeviceArchive.Checked += cbIsUseDeviceArchive_Checked;
			CbIsUseDeviceArchive.Unchecked += cbIsUseDeviceArchive_Unchecked;
			CbDeviceArchiveSynchronization.Checked += CbDeviceArchiveSynchronizationChecked;
			CbDeviceArchiveSynchronization.Unchecked += CbDeviceArchiveSynchronizationUnchecked;
			CbIsOnlyRegistratorChannel.Checked += cbIsOnlyRegistratorChannel_Checked;
			CbIsOnlyRegistratorChannel.Unchecked += cbIsOnlyRegistratorChannel_Unchecked;
			CbPanoramicCamera.Checked += cbPanoramicCamera_Checked;
			CbPanoramicCamera.Unchecked += cbPanoramicCamera_Unchecked;
			CbPanoramaMode.SelectionChanged += cbPanoramaMode_SelectionChanged;
			CbDevModelNames.SelectionChanged += cbDevModel_SelectionChanged;
			ChbIsSoundOn.Click += chbIsSoundOn_Click;
			ChbIsSoundOn.Unchecked += ChbIsSoundOn_OnUnchecked;
			ChbIsSoundTransmitOn.Click += ChbIsSoundTransmitOn_OnClick;
			BTransmitSound.Checked += bTransmitSound_CheckedUnchecked;
			BTransmitSound.Unchecked += bTransmitSound_CheckedUnchecked;
			BTransmitSoundPopupMenu.Click += bTransmitSoundPopupMenu_Click;
			ChbIsPtz.Click += chbIsPTZ_Click;
			ChbIsIoOn.Click += ChbIsIOOn_OnClick;
			BTestIo.Click += bTestIO_Click;
			BAdjustWasher.Click += bAdjustWasher_Click;
			BOpenInBrowser.Click += bOpenInBrowser_Click;
			BChangeCameraSettings.Click += bChangeCameraSettings_Click;
			CbStreamTypes.SelectionChanged += cbStreamTypes_SelectionChanged;
			ChbUseAltStream.Checked += chbUseAltStream_Checked;
			ChbUseAltStream.Unchecked += chbUseAltStream_Unchecked;
			ChbUseAltStream.Click += chbUseAltStream_Click;
			BStreamQuery.Click += bStreamQuery_Click;
			BStop.Click += bStop_Click;
			UsePing.Click += CbUsePingClick;
			BCamLog.Click += bCamLog_Click;
			BCamHelp.Click += bCamHelp_Click;
			CbStreamFormats.SelectionChanged += cbStreamFormats_SelectionChanged;
			MainStreamVideoOptionsBtn.Click += MainStreamVideoOptionsBtn_Click;
			CbAltStreamFormats.SelectionChanged += cbAltStreamFormats_SelectionChanged;
			AltStreamVideoOptionsBtn.Click += AltStreamVideoOptionsBtn_Click;
			SoundSlider.ValueChanged += soundSlider_ValueChanged;
			ChbArcEnabled.Unchecked += chbArcEnabled_Unchecked;
			CbArchiveStreamTypes.SelectionChanged += cbArchiveStreamTypes_SelectionChanged;
			ConfigureRecordByScheduleBtn.Click += ConfigureRecordByScheduleBtn_Click;
			MinDeepnessEditor.LostFocus += OnArchiveThinningSettingsFocusLost;
			MaxDeepnessEditor.LostFocus += OnArchiveThinningSettingsFocusLost;
			ArchiveThinningLayerSettingsEditor1.LostFocus += OnArchiveThinningSettingsFocusLost;
			ArchiveThinningLayerSettingsEditor2.LostFocus += OnArchiveThinningSettingsFocusLost;
			CheckBoxArchiveThinningEnabled.Checked += CheckBoxArchiveThinningEnabled_OnChecked;
			CheckBoxArchiveThinningEnabled.Unchecked += CheckBoxArchiveThinningEnabled_OnChecked;
			ExpAnalyzeSetting.Expanded += ExpAnalyzeSetting_OnExpanded;
			CbAnalyseStreamTypes.SelectionChanged += cbAnalyseStreamTypes_SelectionChanged;
			CbSoundDetector.Checked += CbSoundDetector_Checked;
			ChbMDenabled.Unchecked += ChbMDenabled_OnUnchecked;
			BmDtest.Click += bMDtest_Click;
			ChbCamMDenabled.Click += chbCamMDenabled_Click;
			RbMdBasicConfigMode.Checked += rbMdBasicConfigMode_Checked;
			BSetupMdObjMinSize.Click += bSetupMdObjMinSize_Click;
			DetectOptimizedRb.Checked += DetectOptimizedRB_Checked;
			DetectOptimizedIFrameOnly.Checked += DetectOptimizedIFrameOnly_OnCheckedChanged;
			DetectOptimizedIFrameOnly.Unchecked += DetectOptimizedIFrameOnly_OnCheckedChanged;
			DetectFpsRb.Checked += DetectFpsRB_Checked;
			BAddMdZone.Click += bAddMDZone_Click;
			BDelDmZone.Click += bDelDMZone_Click;
			LbZones.SelectionChanged += lbZones_SelectionChanged;
			CbPerspectiveEditor.Checked += cbPespectiveEditor_Checked;
			CbPerspectiveEditor.Unchecked += cbPespectiveEditor_UnChecked;
			ChbIsFaceDetectorEnabled.Click += chbIsFaceDetectorEnabled_Click;
			CbInteractiveSearchEnabled.Click += cbInteractiveSearchEnabled_Click;
			CbInteractiveSearchEnabled.Unchecked += cbInteractiveSearchEnabled_Unchecked;
			BSetupIxObjMinSize.Click += bSetupIxObjMinSize_Click;
			BSetupIxObjMaxSize.Click += bSetupIxObjMaxSize_Click;
			CbCameraPositions.SelectionChanged += cbCameraPosition_SelectionChanged;
			CbUseAnalystsPlugins.Checked += CbUseAnalystsPlugins_OnChecked;
			CbTimeZones.SelectionChanged += CbTimeZones_OnSelectionChanged;
		}

		/// <summary>The fields that may hold a control of the view; a connection id is an index in it.</summary>
		private static readonly FieldInfo[] ViewFields = typeof(ChannelSettingsEditor)
			.GetFields(BindingFlags.Instance | BindingFlags.NonPublic)
			.Where(f => typeof(DependencyObject).IsAssignableFrom(f.FieldType) && !f.IsInitOnly)
			.ToArray();

		/// <summary>
		/// Explicit IComponentConnector member, called once for each field whose name the view
		/// resolves. The id is that field's index in ViewFields: for example, Connect(5, element)
		/// stores element in ViewFields[5]. Reflection does not promise a field order, so an id
		/// means something only against this same array, not as a fixed number.
		/// </summary>
		void IComponentConnector.Connect(int connectionId, object target)
		{
			// FieldInfo.SetValue throws when the target isn't assignable to the field's type. A
			// named element of some other type therefore stops loading here instead of leaving the
			// field null.
			ViewFields[connectionId].SetValue(this, target);
		}

		/// <summary>Whether the connection fields' change handlers are still to be joined (once, for the first channel).</summary>
		private bool isInitializing = true;

		/// <summary>
		/// After a connection field changed: when the channel now differs from its snapshot in what needs a new stream
		/// test, the changed-stream warning is shown.
		/// </summary>
		private void checkChannelStateOnChanges()
		{
			// The decision is made against the channel's saved snapshot, so edits that leave those
			// settings equal to the snapshot show nothing.
			if (ShowChangedStreamSettingsWarningIsShould())
			{
				ShowChangedStreamSettingsWarning();
			}
		}

		/// <summary>
		/// Compares the sizes of the tested streams: false while one is still unknown; else notes whether the alternative
		/// stream is bigger than the main one (the wrong-resolution warning).
		/// </summary>
		private bool CheckResolution()
		{
			// A width of 0 means that stream hasn't reported its size yet. Only the widths are
			// checked, so a known width with a zero height still goes on to compare areas.
			if (_chState.MainStreamWidth == 0 || _chState.AlternativeStreamWidth == 0)
			{
				return false;
			}
			// Compares pixel areas, not single sides. For example, an alternative stream of
			// 1920×1080 (2,073,600) against a main stream of 1280×720 (921,600) sets the flag.
			// Equal areas leave it false.
			_chState.IsAltResolutionBiggerThanMain = _chState.AlternativeStreamWidth * _chState.AlternativeStreamHeight
				> _chState.MainStreamWidth * _chState.MainStreamHeight;
			// True means the comparison was made, whatever its outcome; callers read
			// IsAltResolutionBiggerThanMain for the result.
			return true;
		}

		// The newer port check's interfaces (TabCameras/NetworkPortsSetup) take the channel; this editor answers for its own.
		private Action _portsDescriptionsChanged;

		/// <summary>
		/// Explicit implementation, reachable only through the factory interface. It returns
		/// whatever this editor's own Create returns, whichever channel is asked for.
		/// </summary>
		INetworkPortAvailabilityChecker INetworkPortAvailabilityCheckerFactory.Create(SecChannel chDef)
		{
			return Create();
		}

		/// <summary>
		/// The HTTP-port flag is passed through unchanged, and the list comes from this editor's
		/// own state, not from the channel argument.
		/// </summary>
		System.Collections.Generic.IEnumerable<NetworkPortDescription> INetworkPortsDescriptionsProvider.GetPortsDescriptions(SecChannel chDef, bool addHttpPortDescription)
		{
			return ConstructPortsDesciptions(addHttpPortDescription);
		}

		/// <summary>
		/// Custom accessors keep the handlers in _portsDescriptionsChanged, the delegate that the
		/// public event's lambda invokes. Adding the same handler twice makes it run twice, and a
		/// removal takes away one copy.
		/// </summary>
		event Action INetworkPortsDescriptionsProvider.PortsDescriptionsChanged
		{
			add { _portsDescriptionsChanged += value; }
			remove { _portsDescriptionsChanged -= value; }
		}

		/// <summary>
		/// Raising through the interface goes through the editor's own raise method, so code that
		/// holds only the interface reaches the same notification path.
		/// </summary>
		void INetworkPortsDescriptionsProvider.RaisePortsDescriptionsChanged()
		{
			RaiseNetworkPortsDescriptionsChanged();
		}
	}
}
