/*
 * Builds the channel-settings panel and wires its parts together. The constructor checks and
 * stores the frame decoding service, then creates the sound transmitter and the device diagnoster
 * with its status, statistics and log views, plus one log window that is reused. It fills the
 * brand, stream-type and time-zone lists and prepares a one-second timer that counts down 30
 * seconds on the connection-settings tooltip button. It then builds check boxes for the analytics
 * plugins and event processors; the event-processor handlers edit the attached processors and
 * their serialized settings in _chDef and _cmnConf, and do nothing while _chDef is null. Last, it
 * collapses features that are absent from the non-full and client editions.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using Gardalor;
using Gardalor.Config;
using Gardalor.GUI;
using Gardalor.GUI.Sound;
using System.Windows.Controls.Primitives;
using Configurator.TabCameras.NetworkPortsSetup.Model;
using System.IO;
using Gardalor.IpDevices;
using Gardalor.IpDevices.Registration;
using Gardalor.GUI.BalloonTips;
using Gardalor.IpDevices.Util;
using System.Linq;
using Gardalor.Events;
using Configurator.Diagnostic;
using Configurator.Diagnostic.StatisticCollector.View;
using Configurator.Diagnostic.LogVisualizer.View;
using Configurator.Diagnostic.StatisticCollector;
using Configurator.TabCameras.NetworkPortsSetup;
using Gardalor.RealTimeFrameProviding;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Threading;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Markup;
using Gardalor.Queues;
using StreamVideoOptions = Configurator.TabCameras.TabConnection.StreamVideoOptions;
using OutputSoundTransmiter = Gardalor.GUI.Sound.OutputSoundTransmitter;
using EventProcessMetaInfo = Configurator.TabAutomation.ExternalSystems.EventProcessorInfo;
using PerspectiveSettingsEditorViewModel = Configurator.TabCameras.TabAnalyze.Perspective.PerspectiveSettingsEditorViewModel;
#endregion Using directives


namespace Configurator
{
    /// <summary>
    /// Панель редактирования параметров канала
    /// </summary>
    internal partial class ChannelSettingsEditor : UserControl, IChannelSettingsView, IDisposable, INetworkPortAvailabilityCheckerFactory, INetworkPortsDescriptionsProvider, IPingSenderFactory
    {
        /// <summary>
        /// Holds the alternative-resolution warning flags that the tooltip timer reads on every
        /// tick. It is created with the editor and never replaced.
        /// </summary>
        private readonly SecChannelState _chState = new SecChannelState();
        #region Поля
        /// <summary>
        /// Two-level lookup from stream type, then video format, to device parameters. It starts
        /// empty.
        /// </summary>
        private readonly Dictionary<StreamTypes, Dictionary<VideoStreamFormats, DeviceParameters>> _deviceParametersMap = new Dictionary<StreamTypes, Dictionary<VideoStreamFormats, DeviceParameters>>();
        /// <summary>
        /// Используется для определения формата потока основного потока при отсутствии отклика сервера на запрос
        /// </summary>
        private ObservableCollection<VideoStreamFormats> _streamMainFormatsList = new ObservableCollection<VideoStreamFormats>();
        /// <summary>
        /// Используется для определения формата потока дополнительного потока при отсутствии отклика сервера на запрос 
        /// </summary>
        private ObservableCollection<VideoStreamFormats> _streamAltFormatsList = new ObservableCollection<VideoStreamFormats>();
        /// <summary>
        /// Хранит все разрешения потоков для выбранной камеры
        /// </summary>
        private List<Resolution> _resolutionsList = new List<Resolution>();
        // переменные для воспроизведения кадров при проигрывании
        private readonly DependentFrameQueue _singleMainFrameQueue = new DependentFrameQueue(10, 5000, false);
        /// <summary>
        /// The main and alternative streams each get their own queue, built with the same
        /// arguments, so frames of one stream never mix with the other.
        /// </summary>
        private readonly DependentFrameQueue _singleAltFrameQueue = new DependentFrameQueue(10, 5000, false);

        /// <summary>
        /// Starts empty. The camera-position combo box and its title are hidden in the constructor.
        /// </summary>
        private readonly List<CamPosition> _camPositions = new List<CamPosition>();
        /// <summary>
        /// Read once when the editor is created and used directly as the time-zone combo box items.
        /// </summary>
        private readonly ReadOnlyCollection<TimeZoneInfo> _allTimeZones = TimeZoneInfo.GetSystemTimeZones();

        /// <summary>
        /// Hold the video options for the main and the alternative stream. Each starts as a fresh
        /// default instance.
        /// </summary>
        private StreamVideoOptions _mainStreamOptions = new StreamVideoOptions();
        private StreamVideoOptions _altStreamOptions = new StreamVideoOptions();
        /// <summary>
        /// Список подсказок для изображения
        /// </summary>
        private readonly List<BalloonTip> _tips = new List<BalloonTip>();

        /// <summary>
        /// Built once from the executable folder and the current language name. For a language
        /// named "en" this gives &lt;exe dir&gt;\Languages\en\CamConnectionHelp.rtf, so a later
        /// language change does not update this path.
        /// </summary>
        private readonly string _cameraConnectionHelpPath = Path.Combine(ConfiguratorVersions.GetCurrentExeDir(), $"Languages\\{Localization.LocalizationManager.Instance.CurrentLanguage.Name}\\CamConnectionHelp.rtf");
        #endregion Поля
        #region Конструктор
        /// <summary>
        /// Sets up everything the panel needs. Named controls are used only after
        /// InitializeComponent, and the edited channel (_chDef) is not known yet, so the plugin
        /// handlers built here must tolerate a null _chDef.
        /// </summary>
        public ChannelSettingsEditor(FrameDecodingService frameDecodingService)
        {
            // Checked before anything else, because the sound transmitter and the perspective view
            // model both receive this service.
            if (frameDecodingService == null)
            {
                throw new ArgumentNullException(nameof(frameDecodingService));
            }

            FrameDecodingService = frameDecodingService;
            // Must run before any named control (PerspectiveEditor, ConnectionStatusView,
            // CbDevBrandName and the rest) is touched, since WPF assigns those fields here.
            InitializeComponent();

            _outputSoundTransmiter = new OutputSoundTransmiter(frameDecodingService, Gardalor.Config.ConfigProviding.ServerForChannelResolverHolder.ServerForChannelResolver, ConfiguratorMain.RtChannelsProvider);

            // The editor itself is passed three times, as the port-availability-checker factory,
            // the port-descriptions provider and the ping-sender factory that this class
            // implements.
            Diagnoster = new DeviceDiagnoster(this, this, this);
            // Opening the journal from the status view goes through the same handler as the log
            // button, with null event args.
            Diagnoster.ConnectionStatusViewModel.OpenJournal += () => bCamLog_Click(this, null);
            PerspectiveEditor.DataContext = new PerspectiveSettingsEditorViewModel(frameDecodingService);

            var vmStatus = Diagnoster.ConnectionStatusViewModel;
            var logView = new LogVisualizerView { DataContext = Diagnoster.LogViewModel };

            ConnectionStatusView.DataContext = vmStatus;
            StatisticView.DataContext = Diagnoster.StatisticViewModel;

            // Created once, with the log view model as content. Its owner is whichever window is
            // active when the editor is built.
            _logWnd = new Window
            {
                Content = logView,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                Title = Localization.Strings.Configurator.LiveLogVisualizer.CameraConnectionLogDialogTitle,
                ResizeMode = ResizeMode.NoResize,
                SizeToContent = SizeToContent.WidthAndHeight,
                Owner = GUIcommon.FindActiveWindow()
            };
            // Closing is cancelled and the window is only hidden. A closed WPF window cannot be
            // shown again, so this keeps the single instance reusable.
            _logWnd.Closing += (s, o) =>
            {
                _logWnd.Hide();
                o.Cancel = true;
            };

            // Hides the archive thinning settings when that feature is disabled.
            if (ConfiguratorMain.DisabledFeaturesInfo.DisabledArchThinning())
                ArchiveThinningPanel.Visibility = Visibility.Collapsed;

            #region Проинициализируем список производители
            // Загрузим список производителей поддерживаемых устройств
            var devBrandNames = new List<string>(CameraServiceFactory.GetDeviceStructure().ModelsByManufacturer.Keys);

            // Brand names come from the keys of the device structure, so each appears once. Their
            // order is decided by BrandNameComparer.
            devBrandNames.Sort(new BrandNameComparer());

            DevBrandNamesList = new ObservableCollection<string>(devBrandNames);
            CbDevBrandName.ItemsSource = DevBrandNamesList;
            #endregion

            // Задаю список для того чтобы можно было выбрать несущесование потоки
            CbStreamTypes.ItemsSource = new ObservableCollection<String>
                                            {
                                                Localization.Strings.Common.SDK.StreamTypeMain,
                                                Localization.Strings.Common.SDK.StreamTypeAlternative
                                            };
            // All three stream combo boxes share one collection, so index 0 always means the main
            // stream and index 1 the alternative stream.
            CbAnalyseStreamTypes.ItemsSource = CbStreamTypes.ItemsSource;
            CbArchiveStreamTypes.ItemsSource = CbStreamTypes.ItemsSource;

            // Hidden rather than Collapsed, so the controls keep their layout space while
            // invisible.
            CbCameraPositions.Visibility = Visibility.Hidden;
            LbCameraPositionsTitle.Visibility = Visibility.Hidden;

            CbTimeZones.ItemsSource = _allTimeZones;

            // This DispatcherTimer constructor starts the timer at once, which is why it is
            // stopped right after creation.
            _closeTooltipTimer = new DispatcherTimer(new TimeSpan(0, 0, 0, 1),
                                                                        SDKCommon.DefaultPluginDispatcherPriority,
                                                                        (a, b) =>
                                                                        {
                                                                            try
                                                                            {
                                                                                // Chooses between the two button texts. The
                                                                                // resolution message is shown only when the
                                                                                // alternative resolution is bigger than the main
                                                                                // one, that warning may be shown, and it has not
                                                                                // been shown yet.
                                                                                var isResolutionWarning = _chState != null && _chState.IsAltResolutionBiggerThanMain && _chState.IsAltResolutionBiggerThanMainCanShow && !_chState.IsAltResolutionBiggerThanMainShowed;

                                                                                // Milliseconds since the timestamp kept in Tag,
                                                                                // which must hold an int. For example, Tag = 100000
                                                                                // and TickCount = 112500 give elapse = 12500, and
                                                                                // the button shows (30000 - 12500) / 1000 = 17
                                                                                // seconds. After more than 30000 ms the query-stream
                                                                                // click handler runs as if the button had been
                                                                                // pressed.
                                                                                var elapse = Environment.TickCount - (int)_closeTooltipTimer.Tag;
                                                                                if (elapse > 30 * 1000)
                                                                                    ConnectionSettingToolTipQueryStreamBtnClick(this, new RoutedEventArgs());
                                                                                else
                                                                                    _connectionSettingTooltipBtn.Content = String.Format(!isResolutionWarning ? Localization.Strings.Configurator.ChannelSettingsEditor.TooltipWarningTestBtn : Localization.Strings.Configurator.ChannelSettingsEditor.TooltipWarningWrongResolutionOk, (30 * 1000 - elapse) / 1000);
                                                                            }
                                                                            catch (Exception ex)
                                                                            {
                                                                                // Exceptions from a tick are logged here and do not
                                                                                // leave the dispatcher callback.
                                                                                ExceptionHandler.LogException(ex, "fmdfmnsdujfskdfj");
                                                                            }
                                                                        },
                                                                        Dispatcher.CurrentDispatcher);
            _closeTooltipTimer.Stop();
            // Gives Tag an int value so the cast in the callback works. If the timer is started
            // later without refreshing Tag, the countdown runs from this moment.
            _closeTooltipTimer.Tag = Environment.TickCount;
            #region Настроим плагины аналитики
            // The list is stored in the control's Tag before ProcessAnalystPlugin fills it, so the
            // check boxes it adds can be reached through CbUseAnalystsPlugins.
            var checkBoxes = new List<CheckBox>();
            CbUseAnalystsPlugins.Tag = checkBoxes;
            // Runs the alternative-stream unchecked handler once, with null sender and args, so
            // the controls start in the unchecked state.
            chbUseAltStream_Unchecked(null, null);

            foreach (var analyst in PluginManager.Instance.AvailableAnalystPlugins.Values) 
            {
                // Analyst plugins whose GUID is also a client plugin are skipped here. The next
                // loop handles every client plugin, so each GUID is processed only once.
                if (!PluginManager.Instance.AvailableClientPlugins.ContainsKey(analyst.PluginType.GUID))
                {
                    ProcessAnalystPlugin(analyst, checkBoxes, "Не удалось десериализовать объект настроек", "Не удалось сериализовать объект настроек");
                }
            }
            // Добавляем инфобослуживания отдельно так как у них нет возможности получать настройки по тому же пути что и для обычных плагинов
            foreach (var infoServ in PluginManager.Instance.AvailableClientPlugins.Values)
            {
                ProcessAnalystPlugin(infoServ, checkBoxes, "Не удалось десериализовать объект настроек", "Не удалось сериализовать объект настроек");
            }

            // Only the analyst plugin count decides this, even if client plugins were added above.
            if (PluginManager.Instance.AvailableAnalystPlugins.Count == 0)
            {
                CbUseAnalystsPlugins.Visibility = Visibility.Collapsed;
                LbAnalystList.Visibility = Visibility.Collapsed;
            }
            #endregion
            #region Настроим плагины обработки событий
            // Collects one check box per event processor. The list is stored in
            // LbEventProcessorsList.Tag after the loop.
            var evProcCheckBoxes = new List<CheckBox>();
            foreach (EventProcessMetaInfo ep in new Configurator.TabAutomation.ExternalSystems.EventProcessorsProvider().GetEventProcessors())
            {
                var itemLayout = new ListBoxItem
                                    {
                                        HorizontalContentAlignment = HorizontalAlignment.Stretch
                                    };

                var item = new StackPanel {Orientation = Orientation.Horizontal};

                // Tag keeps the processor's meta info, so the shared handlers can tell which
                // processor a box stands for.
                var chbPlugin = new CheckBox {Margin = new Thickness(4), Tag = ep, Content = ep.DisplayName };
                evProcCheckBoxes.Add(chbPlugin);
                // The IndexOf check stops a GUID from being attached twice. Settings entries are
                // added as null only when missing, so stored settings are kept. Since unchecking
                // removes the channel entry, checking again starts with null channel settings
                // while the common entry stays.
                chbPlugin.Checked += (sender, evargs) =>
                                        {
                                            // With no channel loaded there is nothing to attach
                                            // to.
                                            if (_chDef == null)
                                                return;
                                            var cb = (EventProcessMetaInfo)(((CheckBox) sender).Tag);
                                            // если плагин обработки событий еще не добавлен, то добавим его
                                            if (_chDef.AttachedEventProcessors.IndexOf(cb.PluginType.GUID) == -1)
                                            {
                                                _chDef.AttachedEventProcessors.Add(cb.PluginType.GUID);

                                                // если настроек для этого плагина еще не было хранилище, то заведем их там
                                                if (!_chDef.EventProcessorsSettings.ContainsKey(cb.PluginType.GUID))
                                                    _chDef.EventProcessorsSettings.Add(cb.PluginType.GUID, null);
                                            }

                                            // если настроек для этого плагина еще не было в общих конфигурационных настройках, то завведем их там
                                            if (!_cmnConf.PluginSettings.ContainsKey(cb.PluginType.GUID))
                                                _cmnConf.PluginSettings.Add(cb.PluginType.GUID, null);
                                        };

                // Detaches the processor and drops its per-channel settings. The entry in the
                // common configuration is left in place.
                chbPlugin.Unchecked += (sender, evargs) =>
                                        {
                                            if (_chDef == null)
                                                return;
                                            var cb = (EventProcessMetaInfo)(((CheckBox)sender).Tag);
                                            _chDef.AttachedEventProcessors.Remove(cb.PluginType.GUID);
                                            _chDef.EventProcessorsSettings.Remove(cb.PluginType.GUID);
                                        };

                Button  btListener = null;
                // A settings button is added only for processors that declare ShowProperties.
                if (ep.ShowProperties)
                {
                    btListener = new Button { Margin = new Thickness(2, 2, 0, 2) };
                    Image imageListener = new Image
                    {
                        Source = new ImageSourceConverter().ConvertFromString(@"pack://application:,,,/Images/settings.png") as ImageSource
                    };
                    btListener.Width = 20;
                    btListener.Height = 20;
                    btListener.Content = imageListener;
                    btListener.Tag = ep;
                    btListener.ToolTip = Localization.Strings.Configurator.ChannelSettingsEditor.SettingsButtonHint;

                    // The button's visibility follows the check box's IsChecked value through
                    // BoolToVisibilityConverter.
                    var bindingChkBox = new Binding
                    {
                        Source = chbPlugin,
                        Mode = BindingMode.TwoWay,
                        Path = new PropertyPath("IsChecked"),
                        Converter = new BoolToVisibilityConverter()
                    };
                    btListener.SetBinding(FrameworkElement.VisibilityProperty, bindingChkBox);

                    // Each click creates a new plugin instance and rebuilds its settings from the
                    // stored bytes. The plugin gets the settings through SetSettings, and whatever
                    // it returns is serialized back.
                    btListener.Click += (sender, evargs) =>
                    {
                        if (_chDef == null)
                            return;
                        var btn = (EventProcessMetaInfo)(((Button)sender).Tag);
                        var plug = Activator.CreateInstance(btn.PluginType) as EventProcessor;

                        // PluginSettings is a struct here, so both fields are set to null. Missing
                        // or null stored entries therefore reach the plugin as null.
                        PluginSettings pluginSettings;
                        pluginSettings.channelSpecificSettings = null;
                        pluginSettings.generalSettings = null;
                        var formatter = new BinaryFormatter();

                        // One try covers both deserializations. If the channel data fails, the
                        // general data is not read and stays null, but SetSettings is still
                        // called.
                        try
                        {
                            byte[] data;
                            if (_chDef.EventProcessorsSettings.TryGetValue(btn.PluginType.GUID, out data))
                            {
                                if (data != null)
                                {
                                    var dataStream = new MemoryStream(data);
                                    pluginSettings.channelSpecificSettings = formatter.Deserialize(dataStream);
                                }
                            }

                            if (_cmnConf.PluginSettings.TryGetValue(btn.PluginType.GUID, out data))
                            {
                                if (data != null)
                                {
                                    var dataStream = new MemoryStream(data);
                                    pluginSettings.generalSettings = formatter.Deserialize(dataStream);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            ExceptionHandler.LogException(ex, "Не удалось десериализовать объект настроек");
                        }

                        // The returned value decides what is stored: each non-null part is
                        // serialized, and each null part deletes its entry.
                        var changedSettings = plug.SetSettings(pluginSettings);

                        try
                        {
                            // A non-null result overwrites or adds the per-channel bytes for this
                            // GUID. A null result removes the entry, so a plugin can clear its
                            // channel settings this way.
                            if (changedSettings.channelSpecificSettings != null)
                            {
                                var dataStream = new MemoryStream();
                                formatter.Serialize(dataStream, changedSettings.channelSpecificSettings);
                                if (_chDef.EventProcessorsSettings.ContainsKey(btn.PluginType.GUID))
                                    _chDef.EventProcessorsSettings[btn.PluginType.GUID] = dataStream.ToArray();
                                else
                                    _chDef.EventProcessorsSettings.Add(btn.PluginType.GUID, dataStream.ToArray());
                            }
                            else
                            {
                                _chDef.EventProcessorsSettings.Remove(btn.PluginType.GUID);
                            }

                            // The same rule applies to the common configuration's settings for
                            // this GUID.
                            if (changedSettings.generalSettings != null)
                            {
                                var dataStream = new MemoryStream();
                                formatter.Serialize(dataStream, changedSettings.generalSettings);
                                if (_cmnConf.PluginSettings.ContainsKey(btn.PluginType.GUID))
                                    _cmnConf.PluginSettings[btn.PluginType.GUID] = dataStream.ToArray();
                                else
                                    _cmnConf.PluginSettings.Add(btn.PluginType.GUID, dataStream.ToArray());
                            }
                            else
                            {
                                _cmnConf.PluginSettings.Remove(btn.PluginType.GUID);
                            }
                        }
                        catch (Exception ex)
                        {
                            ExceptionHandler.LogException(ex, "Не удалось сериализовать объект настроек");
                        }
                    };
                }

                // Each row is the check box followed by the optional settings button, laid out
                // horizontally inside a ListBoxItem stretched to full width.
                item.Children.Add(chbPlugin);
                if (btListener != null)
                    item.Children.Add(btListener);

                itemLayout.Content = item;
                LbEventProcessorsList.Items.Add(itemLayout);
            }
                        
            LbEventProcessorsList.Tag = evProcCheckBoxes;

            // The event-processor section is hidden based on PluginManager's EventProcessors
            // count.
            if (PluginManager.Instance.EventProcessors.Count == 0)
            {
                ExpEventProcessorsSettings.Visibility = Visibility.Collapsed;
            }

            #endregion

            // Инициализируем вкладку настроек сценария
            ScScenarios.Initialize(PluginManager.Instance.ServerActionTypes.Values);

            #region Скрыть ненужные настройки для версий Client и ДемоРМ

            // Editions other than the full one hide I/O, server connection, motion detection,
            // archive recording, the scheduler, event processors, scenarios and analytics options.
            if (!ConfiguratorMain.IsFullVersion)
            {
                SpIo.Visibility = Visibility.Collapsed;
                ChbConnectViaServer.Visibility = Visibility.Collapsed;
                ChbMDenabled.Visibility = Visibility.Collapsed;
                ChbCamMDenabled.Visibility = Visibility.Collapsed;
                ExpRecArchiveSettings.Visibility = Visibility.Collapsed;
                ExpSheduler.Visibility = Visibility.Collapsed;
                ExpEventProcessorsSettings.Visibility = Visibility.Collapsed;
                ExpScenarySettings.Visibility = Visibility.Collapsed;
                WpFaceDetector.Visibility = Visibility.Collapsed;
                WpInteractiveSearch.Visibility = Visibility.Collapsed;
                SpIndexMotionObject.Visibility = Visibility.Collapsed;
                SepFaceDetector.Visibility = Visibility.Collapsed;
                SepIndexMotionObject.Visibility = Visibility.Collapsed;
                SepMotionDetector.Visibility = Visibility.Collapsed;
                WpUseAnalystsPlugins.Visibility = Visibility.Collapsed;
                GbUseAnalystsPlugins.Visibility = Visibility.Collapsed;
                CbUseAnalystsPlugins.Visibility = Visibility.Collapsed;
            }

            // The client edition also hides the connection settings and the stream-type settings.
            if (!ConfiguratorMain.IsFullVersion && ConfiguratorMain.IsClientVersion)
            {
                ExpConSettings.Visibility = Visibility.Collapsed;
                WpStreamTypeSettings.Visibility = Visibility.Collapsed;
            }


            #endregion
            ConnectionSettingToolTip.SetEdgeHorizontalAlligment(HorizontalAlignment.Center);

            // Checked once, when the editor is created. Creating or deleting the file later has no
            // effect on this instance.
            _disableConfiguratorWarnings = File.Exists(DisableConfiguratorWarningsFilePath);
        }
        #endregion Конструктор
    }
}
