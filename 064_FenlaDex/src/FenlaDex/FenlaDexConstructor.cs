/*
 * Plugs the archive player program into the host. Construct resolves services from the service
 * locator, creates one decoded video provider and registers the video viewer's shared dependencies
 * as a singleton. Run opens the main window using the fields Construct filled, so Construct must
 * come first. Release disposes the decoded video provider creator.
 */
using System;
using System.IO;
using System.Windows;
using Gardalor;
using Gardalor.Archiving;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.GUI;
using Gardalor.GUI.DecodedVideo;
using Gardalor.RealTimeFrameProviding;
using ArchivePlayer;

namespace FenlaDex
{
    class FenlaDexConstructor : IProgramConstructor
    {
        Window _window;
        IDecodedVideoProviderCreator _decodedVideoProviderCreator;
        IArchiveIntervalsProvider _archiveIntervalsProvider;
        IFrameDecodingService _frameDecodingService;
        IArchiveFramesReceiverFabric _archiveFramesReceiverFabric;
        ICommonConfigReader _commonConfigReader;
        IChannelsConfigReader _channelsConfigReader;
        IMultiServerConfigReader _multiServerConfigReader;

        /// <summary>
        /// All services are resolved up front. Three are used only here to build the singleton
        /// injector, and several of the injector's arguments are passed as null.
        /// </summary>
        public void Construct(IServiceLocator serviceLocator)
        {
            _frameDecodingService = serviceLocator.Resolve<IFrameDecodingService>();
            _archiveFramesReceiverFabric = serviceLocator.Resolve<IArchiveFramesReceiverFabric>();
            _archiveIntervalsProvider = serviceLocator.Resolve<IArchiveIntervalsProvider>();
            _commonConfigReader = serviceLocator.Resolve<ICommonConfigReader>();
            _channelsConfigReader = serviceLocator.Resolve<IChannelsConfigReader>();
            _multiServerConfigReader = serviceLocator.Resolve<IMultiServerConfigReader>();
            _decodedVideoProviderCreator = serviceLocator.Resolve<IDecodedVideoProviderCreator>();
            var clientToolSet = serviceLocator.Resolve<IPluginClientToolSet>();
            var eventsReader = serviceLocator.Resolve<IArchiveEventsReader>();
            var globalRenderService = serviceLocator.Resolve<IGlobalRenderService>();

            var decodedVideoProvider = _decodedVideoProviderCreator.Create();

            VideoViewerInitParamsDependencyInjector.InitSingleton(new VideoViewerInitParamsDependencyInjector(
                _frameDecodingService,
                _channelsConfigReader,
                decodedVideoProvider,
                clientToolSet,
                eventsReader,
                globalRenderService,
                null,
                _archiveIntervalsProvider,
                null,
                null,
                null
                ));

            // Records a start event under the name StartArchiveLocalPlayer.
            AppStatistics.RegisterEvent("StartArchiveLocalPlayer");
        }

        /// <summary>
        /// The stored services and the app terminator go to the main window, whose reference is
        /// kept in _window.
        /// </summary>
        public void Run(IAppTerminator appTerminator)
        {
            _window = new MainWindow(_frameDecodingService, _archiveIntervalsProvider, _archiveFramesReceiverFabric, appTerminator, _commonConfigReader, _channelsConfigReader, _multiServerConfigReader);
            _window.Show();
        }

        /// <summary>
        /// If Construct never ran, the field is null, the cast yields null and the null-conditional
        /// call skips disposal.
        /// </summary>
        public void Release()
        {
            ((IDisposable)_decodedVideoProviderCreator)?.Dispose();
        }
    }
}
