/*
 * Main player window. It owns the MCM file storage, the archive grid, and the grid layout that
 * ReInit rebuilds. ReInit fills a new GridConfig with channels in cell order up to the grid
 * capacity, builds an ArchiveGrid with its config provider and context menu, and places it in the
 * window. PlayerWindow_OnLoaded chooses the first grid type, builds the grid and the tool panel,
 * and then subscribes a GridTypeChanged handler that rebuilds from all stored channels. The
 * _needToReinitOnGridTypeChanged flag lets SetChannels raise GridTypeChanged right after its own
 * rebuild without a second one. SetGridType clears the flag, so its GridTypeChanged does lead to a
 * rebuild.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Gardalor;
using Gardalor.Config;
using Gardalor.ConfigAcquiring;
using Gardalor.GUI;
using Gardalor.GUI.Common;
using GUISDK.Controls;
using Microsoft.Win32;
using IService = Gardalor.IService;

namespace CalviRa
{
    /// <summary>
    /// Логика взаимодействия для PlayerWindow.xaml
    /// </summary>
    internal partial class PlayerWindow : IMcmToolPanelExternalData
    {
        private readonly IMcmFilesStorage _mcmFilesStorage;
        private readonly IArchiveIntervalsProvider _archiveIntervalsProvider;
        private readonly VideoFrameExtractor _videoFrameExtractor;
        private readonly McmArchiveFramesReceiverFabric _archiveFramesReceiverFabric;
        private readonly IApplicationTerminator _appTerminator;
        private readonly IChannelsConfigReader _channelsConfigReader;
        private readonly IMultiServerConfigReader _multiServerConfigReader;

        /// <summary>
        /// Null until the first ReInit in PlayerWindow_OnLoaded; each ReInit disposes it and
        /// replaces it.
        /// </summary>
        private IArchiveGrid _archiveGrid;
        private ISecObjectDescription _rootSecObjectDescription;
        /// <summary>
        /// Set only for the time between SetChannels starting a rebuild and the GridTypeChanged
        /// handler seeing it.
        /// </summary>
        private bool _needToReinitOnGridTypeChanged;

        public PlayerWindow(IMcmFilesStorage mcmFilesStorage, IArchiveIntervalsProvider archiveIntervalsProvider,
            VideoFrameExtractor videoFrameExtractor, McmArchiveFramesReceiverFabric archiveFramesReceiverFabric, IApplicationTerminator appTerminator,
            IChannelsConfigReader channelsConfigReader, IMultiServerConfigReader multiServerConfigReader)
        {
            if (mcmFilesStorage == null)
            {
                throw new ArgumentNullException("mcmFilesStorage");
            }

            if (archiveIntervalsProvider == null)
            {
                throw new ArgumentNullException("archiveIntervalsProvider");
            }

            if (videoFrameExtractor == null)
            {
                throw new ArgumentNullException("videoFrameExtractor");
            }

            if (archiveFramesReceiverFabric == null)
            {
                throw new ArgumentNullException("archiveFramesReceiverFabric");
            }

            if (appTerminator == null)
            {
                throw new ArgumentNullException("appTerminator");
            }

            if (multiServerConfigReader == null)
            {
                throw new ArgumentNullException("multiServerConfigReader");
            }

            _mcmFilesStorage = mcmFilesStorage;
            _archiveIntervalsProvider = archiveIntervalsProvider;
            _videoFrameExtractor = videoFrameExtractor;
            _archiveFramesReceiverFabric = archiveFramesReceiverFabric;
            _appTerminator = appTerminator;
            _channelsConfigReader = channelsConfigReader;
            _multiServerConfigReader = multiServerConfigReader;

            InitializeComponent();

            // Subscribing before the command-line file loads lets a duplicate reported during that
            // load reach the handler.
            _mcmFilesStorage.DublicateChannelFound += DublicateChannelFound;

            //подхват файла при драге на ярлык
            var args = Environment.GetCommandLineArgs();

            // Element 0 is the program path, so a file dropped on the shortcut arrives as element
            // 1. Any further arguments are ignored.
            if (args.Length > 1)
            {
                var filename = args[1];
                LoadMcmFileToStorage(filename);
            }

            this.LocationChanged += OnLocationChanged;
        }

        /// <summary>
        /// Keeps the grid slider in line with the window when it moves; nothing happens if the grid
        /// is not an ArchiveGrid.
        /// </summary>
        private void OnLocationChanged(object sender, EventArgs eventArgs)
        {
            (_archiveGrid as ArchiveGrid)?.UpdateSliderPlacement();
        }

        /// <summary>
        /// Событие на обновление конфигурации
        /// </summary>
        public event Action ConfigChanged;

        /// <summary>
        /// Удаление файла
        /// </summary>
        /// <param name="fileName"></param>
        public void RemoveMcmFile(string fileName)
        {
            _mcmFilesStorage.DeleteFile(fileName);
        }

        /// <summary>
        /// Добавление файла McM
        /// </summary>
        public void AddMcmFile()
        {
            var ofdMap = new OpenFileDialog
            {
                DefaultExt = "*.mcm",
                Filter = "MCM Files|*.mcm"
            };

            // ShowDialog returns a nullable bool, and only true means a file was chosen. Cancel
            // and null both return here.
            if ((true != ofdMap.ShowDialog()))
            {
                return;
            }

            var filename = ofdMap.FileName;

            LoadMcmFileToStorage(filename);

            var displayedChannels = GetDisplayedChannels();

            // When the grid shows no channels, for example after the first file is added to an
            // empty player, the rebuild uses every channel in storage.
            if (!displayedChannels.Any())
            {
                displayedChannels = AllChannels;
            }

            // The grid is rebuilt with the current grid type; with reinit true, SetChannels sets
            // the flag so the GridTypeChanged handler skips a second rebuild.
            SetChannels(displayedChannels, false, true);
        }

        private event Action GridsMouseLeftButtonDown;
        /// <summary>
        /// Grid clicks reach subscribers through the private event, which RaiseGridClicked raises.
        /// </summary>
        event Action IToolPanelMouseController.OnGridMouseDown
        {
            add { this.GridsMouseLeftButtonDown += value; }
            remove { this.GridsMouseLeftButtonDown -= value; }
        }
        event MouseEventHandler IToolPanelMouseController.MouseOver
        {
            // Mouse movement is exposed through the window's PreviewMouseMove, so subscribers also
            // see moves over child controls.
            add => this.PreviewMouseMove += value;
            remove => this.PreviewMouseMove -= value;
        }

        #region IGridTypesController

        public event Action AvaliableGridTypesChanged;
        public void SetGridType(GridTypes newGridType)
        {
            CurrentGridType = newGridType;
            _archiveGrid.GridType = CurrentGridType;

            // Cell configs for the new type are taken from the viewers now in the grid. Each index
            // below the new capacity gets the viewer's config or is removed. For a type of
            // capacity 4, indexes 0 to 3 are synced, and entries at 4 or above are left as they
            // were.
            var currentCellConfigs = _gridConfig.GetCellConfigs(newGridType);

            var gridCapacity = GridTypesHelper.TypeCapacity(newGridType);

            for (int i = 0; i < gridCapacity; i++)
            {
                var cellConfig = _archiveGrid.TryGetVideoViewerConfig(i);

                if (cellConfig != null)
                {
                    currentCellConfigs[i] = cellConfig;
                }
                else
                {
                    currentCellConfigs.Remove(i);
                }
            }

            _gridConfig.GridType = CurrentGridType;

            // Searches for frames and fragments starting fifteen years before the current time.
            _archiveGrid.FindFramesAndFragments(DateTime.Now.AddYears(-15));

            // Clearing the flag before raising GridTypeChanged makes the OnLoaded handler rebuild
            // the grid from all stored channels with the new type. That rebuild replaces
            // _gridConfig.
            _needToReinitOnGridTypeChanged = false;
            GridTypeChanged?.Invoke(); 
            OnGridConfigChanged();
        }
        public event Action GridTypeChanged;
        /// <summary>
        /// A new list is built on each read, so callers may change it freely.
        /// </summary>
        public List<GridTypes> AvaliableGridTypes => new List<GridTypes>
                                                 {
                                                     GridTypes.FullScreen, 
                                                     GridTypes.Grid2X_Major1, 
                                                     GridTypes.SplittedMajor1_2FullChannels1000_6, 
                                                     GridTypes.GridGolden3X3,
                                                     GridTypes.Grid4X4
                                                 };

        event Action<IEnumerable<GridTypes>> IGridTypesController.GridTypesDisabledChanged
        {
            // Subscriptions are dropped, so this event never reaches a handler.
            add {  }
            remove {  }
        }

        void IGridTypesController.DisableGridTypesLessThenCurrentOrAll(GridTypes currentGridType, bool isDisableAll)
        {
        }

        #endregion

        #region IInitializableExternalData
        public ISecObjectDescription RootSecObjectDescription => _rootSecObjectDescription;
        public void SetChannels(IEnumerable<Guid> availableChannels, bool isAutoGridSelectEnabled, bool reinit)
        {
            // The grid type is chosen from the channel count across all available types; otherwise
            // CurrentGridType stays as it is.
            if (isAutoGridSelectEnabled)
            {
                CurrentGridType = SelectGridTypeByChannelsCount(availableChannels.Count(), AvaliableGridTypes);
            }

            if (reinit)
            {
                // The flag must be set before ReInit and the event. The OnLoaded handler then sees
                // it, skips a rebuild from all stored channels, and clears it.
                _needToReinitOnGridTypeChanged = true;
                ReInit(availableChannels);
                GridTypeChanged?.Invoke();
            }
            
            // Raised in every case, so ConfigChanged also fires when nothing was rebuilt.
            OnGridConfigChanged();
        }

        public event Action ExternalDataInitialized;
        #endregion

        /// <summary>
        /// Starts empty and is replaced by each ReInit. The McmGridsController built in ReInit
        /// shares the same instance.
        /// </summary>
        private GridConfig _gridConfig = new GridConfig();
        public GridTypes CurrentGridType { get; private set; }

        public IEnumerable<Guid> GetDisplayedChannels()
        {
            // Needs _archiveGrid, so it works only after the first ReInit. ToList makes a snapshot
            // that later grid changes do not alter.
            return _archiveGrid.GetViewersInfo().Select(x => x.ChannelId).ToList();
        }

        public IEnumerable<Guid> AllChannels
        {
            get
            {
                return _mcmFilesStorage.Channels;
            }
        }

        void IPanelLogoExternalData.ShowAboutWindow()
        {
            
        }

        private GridTypes SelectGridTypeByChannelsCount(int availableChannelsCount, List<GridTypes> avaliableGridTypes)
        {
            return GridTypesHelper.GetGridTypeByChannelNum(availableChannelsCount, avaliableGridTypes);
        }

        private void ReInit(IEnumerable<Guid> availableChannels)
        {
            //удаление прошлого грида
            _archiveGrid?.Dispose();

            // Built anew from CurrentGridType, so cell assignments from the old grid are not kept.
            _gridConfig = new GridConfig {GridType = CurrentGridType};

            var channelIndex = 0;

            foreach (var channelId in availableChannels)
            {
                _gridConfig.ModifyOrCreateCellConfig(channelIndex, channelId).Mode = GridCellMode.Archive;
                channelIndex++;
                // Stops once every cell is filled. With capacity 4 and six channels, the first
                // four go to cells 0 to 3 and the other two are not placed. With two channels,
                // only cells 0 and 1 are set.
                if (channelIndex > (GridTypesHelper.TypeCapacity(_gridConfig.GridType) - 1))
                { 
                    break;
                }
            }
        
            var gridConfigProvider = new McmGridConfigsProvider(_gridConfig, AvaliableGridTypes, this, 
                _archiveIntervalsProvider, _archiveFramesReceiverFabric, _channelsConfigReader, _multiServerConfigReader);

            // The root description is built from the current file list; RootSecObjectDescription
            // returns it until the next ReInit.
            _rootSecObjectDescription = gridConfigProvider.FillRootSecObject(_mcmFilesStorage.Files);

            // The frame provider gets readers over the empty config holder. The injected readers
            // go only to the grid config provider.
            var commonConfigReader = CommonConfigHolder.EmptyConfigHolder;
            var channelsConfigReader = new ChannelsConfigReader(commonConfigReader);
            var multiServerConfigReader = new MultiServerConfigReader(commonConfigReader);

            var frameProvider = new Gardalor.GUI.Common.RealTimeFrameProvider.RealTimeFrameProvider(
            _archiveFramesReceiverFabric, channelsConfigReader, multiServerConfigReader, null);

            var archiveGrid = new ArchiveGrid(gridConfigProvider, gridConfigProvider, _archiveIntervalsProvider,
                    frameProvider, _videoFrameExtractor, false, true)
            {
                Width = double.NaN,
                Height = double.NaN,
                IsBlackStyle = true
            };

            var gridsController = new McmGridsController(_gridConfig);
            var initParams = new GridInitParams(string.Empty, null);
            var gridMenuCreator = new McmGridContextMenuCreator(archiveGrid, gridConfigProvider, gridsController, this, initParams);
            archiveGrid.SetGridContextMenuCreator(gridMenuCreator);
            
            archiveGrid.GridType = _gridConfig.GridType;
            archiveGrid.GridClicked += RaiseGridClicked;

            // The grid is shown before the field is set, so _archiveGrid is assigned only once the
            // new grid is in place.
            PlaceForGrid.Content = archiveGrid;
            _archiveGrid = archiveGrid;

            _archiveGrid.BulkDisplacement(_gridConfig, () =>
            {
                // The fifteen-year frame search runs as the callback given to BulkDisplacement,
                // queued through BeginInvokeIfRequired.
                GUIcommon.BeginInvokeIfRequired(() => { _archiveGrid.FindFramesAndFragments(DateTime.Now.AddYears(-15)); });
            });
        }

        private void PlayerWindow_OnLoaded(object sender, RoutedEventArgs e)
        {
            // The first layout is chosen only from FullScreen and Grid2X_Major1, according to how
            // many channels are stored. Later selections can use the full AvaliableGridTypes list.
            CurrentGridType = SelectGridTypeByChannelsCount(_mcmFilesStorage.ChannelsCount, new List<GridTypes>
                                                                                                {
                                                                                                    GridTypes.FullScreen, 
                                                                                                    GridTypes.Grid2X_Major1,
                                                                                                });

            ReInit(_mcmFilesStorage.Channels);

            var exitButton = new McmToolPanelButton(Localization.Strings.GUI.ToolPanel.Exit,
                (Geometry)GUISDK.Themes.PathIconDictionary.GetTemplateByName("Exit32Px"));
            exitButton.SelectedByUser += exitButton_SelectedByUser;

            McmPlayerToolPanel.Initialize(new GUISDK.SidePanel.ISidePanelButton[]
                                              {
                                                  new ChannelsSelectorButton(this, _mcmFilesStorage), 
                                                  exitButton
                                              });

            ExternalDataInitialized?.Invoke();

            // Subscribed after the first ReInit and after ExternalDataInitialized, so neither of
            // those triggers it.
            GridTypeChanged += () => 
            { 
                if (!_needToReinitOnGridTypeChanged)
                {
                    ReInit(_mcmFilesStorage.Channels);
                }
                _needToReinitOnGridTypeChanged = false;
            };
        }

        private void exitButton_SelectedByUser()
        {
            if (McMessageBox.Show(this, Localization.Strings.CalviRa.Main.McmPlayerExit,
                Localization.Strings.GUI.ToolPanel.Exit, McMessageBoxButton.YesNo, MessageBoxType.Question) == MessageBoxResult.Yes)
            {
                // Closing raises PlayerWindow_OnClosed, which ends the process.
                this.Close();
            }
        }

        private void PlayerWindow_OnClosed(object sender, EventArgs e)
        {
            // The storage handler is removed and the grid disposed before the application
            // terminator is called.
            _mcmFilesStorage.DublicateChannelFound -= DublicateChannelFound;
            _archiveGrid?.Dispose();
            _appTerminator.ExecuteProcessAndExit("");
        }

        private void LoadMcmFileToStorage(string fileName)
        {
            // Any duplicate found here is reported through the DublicateChannelFound event, not
            // through a return value.
            _mcmFilesStorage.TryAddFile(fileName);
        }

        private void DublicateChannelFound()
        {
            // The message is shown over the application's main window.
            GUIcommon.ShowInfo(Application.Current.MainWindow, Localization.Strings.CalviRa.Main.DuplicateChannelFound);
        }

        private void OnGridConfigChanged()
        {
            ConfigChanged?.Invoke();
        }

        private void RaiseGridClicked()
        {
            GridsMouseLeftButtonDown?.Invoke();
        }
    }
}
