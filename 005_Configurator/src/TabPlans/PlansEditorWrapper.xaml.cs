/*
 * Connects the plans editor control to a view model that only carries the editor's dependencies
 * and a save request. The wrapper waits for both its Loaded event and a PlansEditorVm data
 * context. It then subscribes the editor's SavePlan_New to the view model's NeedSavePlan event and
 * calls PlansEditor.Initialize with the stored dependencies and the user found from the server
 * credentials. Calling SavePlan_New on the view model raises NeedSavePlan, which lets outside code
 * trigger the editor's save.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;

namespace Configurator.TabPlans
{
    /// <summary>
    /// Dependency holder. Initialize must run before the wrapper reads these properties, otherwise
    /// they are null.
    /// </summary>
    class PlansEditorVm : GUISDK.Helpers.BaseViewModel, IDisposable
    {
        public ConfiguratorServerInfo ConfiguratorServerInfo { get; private set; }
        public CommonConfig CommonConfig { get; private set; }
        public Gardalor.GUI.DecodedVideo.IDecodedVideoProviderCreator DecodedVideoProviderCreator { get; private set; }
        public IChannelsConfigReader ChannelsConfigReader { get; private set; }
        public IRtChannelsProvider RtChannelsProvider { get; private set; }
        public Gardalor.IPluginClientToolSet PluginClientToolSet { get; private set; }
        public event Action NeedSavePlan;
        public Action FinishLoading { get; private set; }

        public void Initialize(ConfiguratorServerInfo configuratorServerInfo, CommonConfig commonConfig,
            Gardalor.GUI.DecodedVideo.IDecodedVideoProviderCreator decodedVideoProviderCreator, IChannelsConfigReader channelsConfigReader,
            IRtChannelsProvider rtChannelsProvider, Gardalor.IPluginClientToolSet pluginClientTool, Action finishLoading)
        {
            FinishLoading = finishLoading;
            ConfiguratorServerInfo = configuratorServerInfo;
            CommonConfig = commonConfig;
            DecodedVideoProviderCreator = decodedVideoProviderCreator;
            ChannelsConfigReader = channelsConfigReader;
            PluginClientToolSet = pluginClientTool;
            RtChannelsProvider = rtChannelsProvider;
        }

        /// <summary>
        /// Dropping all subscribers makes later SavePlan_New calls do nothing.
        /// </summary>
        public void Dispose()
        {
            NeedSavePlan = null;
        }


        public void SavePlan_New()
        {
            NeedSavePlan?.Invoke();
        }

    }

    /// <summary>
    /// Interaction logic for PlansEditorWrapper.xaml
    /// </summary>
    partial class PlansEditorWrapper
    {
        private PlansEditorVm _viewModel;
        /// <summary>
        /// Initialization needs the control to be loaded and a view model to be present. Whichever
        /// of the two events comes second starts it.
        /// </summary>
        private bool _loaded;
        private bool _initialized;

        public PlansEditorWrapper()
        {
            InitializeComponent();

            DataContextChanged += OnDataContextChanged;
            Loaded += OnLoaded;

        }

        void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            _loaded = true;

            if (!_initialized && _viewModel != null)
            {
                Initialize();
            }
        }

        void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The old view model's event is detached first, so a replaced view model no longer
            // drives this editor.
            if (_viewModel != null)
            {
                _viewModel.NeedSavePlan -= PlansEditor.SavePlan_New;
            }
            // With a null DataContext, the previous view model reference is kept but stays
            // detached.
            if (DataContext == null) { return; }
            // The cast throws if DataContext is anything other than a PlansEditorVm.
            _viewModel = (PlansEditorVm)DataContext;

            // Once the control is loaded, every new view model reinitializes the editor, even
            // after an earlier initialization.
            if (_loaded)
            {
                Initialize();
            }
        }

        private void Initialize()
        {
            _viewModel.NeedSavePlan += PlansEditor.SavePlan_New;

            var configuratorServerInfo = _viewModel.ConfiguratorServerInfo;
            var commonConfig = _viewModel.CommonConfig;
            _initialized = true;
            var credentials = _viewModel.ConfiguratorServerInfo.Credentials;
            // The current user is resolved by matching the server credentials' auth info against
            // the users in the config.
            User currentUser = commonConfig.FindUserByAuthInfo(credentials.GetAuthInfo());
            var decodedVideoProviderCreator = _viewModel.DecodedVideoProviderCreator;
            var channelsConfigReader = _viewModel.ChannelsConfigReader;
            var rtChannelsProvider = _viewModel.RtChannelsProvider;
            var pluginClientToolSet = _viewModel.PluginClientToolSet;

            PlansEditor.Initialize(configuratorServerInfo, commonConfig, currentUser,
                decodedVideoProviderCreator, channelsConfigReader, rtChannelsProvider, pluginClientToolSet);
            // Called only after PlansEditor.Initialize returns, so the caller learns that loading
            // is done once the editor has its dependencies.
            _viewModel.FinishLoading?.Invoke();
        }
    }
}
