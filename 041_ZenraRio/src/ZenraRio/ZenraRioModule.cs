/*
 * Builds the server's dependency container in three steps. Configure adds a series of configurator
 * modules, all bound under the same IIocContainerConfigurator interface. CustomCrestor maps
 * service interfaces to concrete singleton classes. BindMsgProcessors registers the single message
 * processor. Several classes are bound under two interfaces (SensorService, SecurityEventsConfig,
 * RtChannelsManager), so a consumer asking for either interface resolves to the same concrete
 * type.
 */
using System;
using System.ServiceProcess;
using System.Security.Permissions;

using Archive;

using Gardalor;
using Gardalor.ArchiveAccessing;
using Gardalor.ClientServer;
using Gardalor.ClientServer.DiskSpaceManagement;
using Gardalor.Config;
using Gardalor.DeviceConfigControllers;
using Gardalor.ProtoTuner;
using Gardalor.SecondStageGuards;
using Gardalor.Server;
using Gardalor.RealTimeFrameProviding;
using Gardalor.ServerSessions;
using Gardalor.TaskProviding;
using Gardalor.Time;
using Gardalor.Update;
using CommonConfig;

using Guardant;
using Gardalor.ServerSessions.Auth;
using Gardalor.ServerConfiguration.ConfigSections;
using System.Windows;
using CallevelGorizontSDK;
using CallevelGorizontSDK.DviInfoGenerating;
using CallevelGorizontSDK.Management;
using StringTable.ServerLibraryStrings;
using DviInfo;
using Gardalor.ServerConfiguration;
using CallevelGorizontSDK.Services.RT;
using CallevelGorizontSDK.Services.ArchiveAccessing;
using CallevelGorizontSDK.Services.Imitator;
using CallevelGorizontSDK.PassController;
using CallevelGorizontSDK.Services.ServiceProcessor;
using CallevelGorizontSDK.TCP;
using CallevelGorizontSDK.InternetAdapter;
using CallevelGorizontSDK.ConnectionState;
using CallevelGorizontSDK.ServicesProvider;
using CallevelGorizontSDK.Camera;
using CallevelGorizontSDK.Services.Recorder;
using CallevelGorizontSDK.Minimizer;
using CallevelGorizontSDK.ProcessInfo.Client;
using CallevelGorizontSDK.Management.ConfigurationAdapter;
using CallevelGorizontSDK.DataProcessors;
using CallevelGorizontSDK.TCP.Services.Mjpeg;
using ClientLib.Core.Settings.Messages.Section;
using CallevelGorizontSDK.TaskProviders;
using CallevelGorizontSDK.DviInfoGenerating.DeviceCodes;
using CallevelGorizontSDK.AppsInfo;
using CallevelGorizontSDK.InfrastructureProviders;
using CallevelGorizontSDK.ServiceInstances;
using CallevelGorizontSDK.TCP.TcpClientServices;
using CallevelGorizontSDK.Shared.Sound;
using CallevelGorizontSDK.ProcessInfoExecutor;
using ClientLib.Core;
using CallevelGorizontSDK.Services.WsClient;
using Gardalor.Update.RcInfo;
using DllServer;
using DllServer.ApiForPlugins.State;
using CallevelGorizontSDK.Services.IgzHandling;
using CallevelGorizontSDK.ServiceTasks;
using CallevelGorizontSDK.Shared.IMO.Server;
using CallevelGorizontSDK.TCP.ConfigLocation;
using CallevelGorizontSDK.Arm.TCP.TCPManager;
using CallevelGorizontSDK.Arm.Config;
using CallevelGorizontSDK.Arm.LogicModule.Configs;
using CallevelGorizontSDK.MainRequestsProcessors.Requests.Common;
using CallevelGorizontSDK.InternetAdapter.Ftp;
using Gardalor.ClientServer.ServerUpdate;
using CallevelGorizontSDK.Server.Infrastructure.ServerDataApiProvider;

namespace ZenraRio
{
    public class ZenraRioModule : ServerModuleCore
    {
        public override void Configure(IIocRegistrator registrator, IInfrastructureInfoProvider infrastructureInfoProvider)
        {
            // Every line here adds another binding of IIocContainerConfigurator rather than
            // replacing the previous one. Adding or removing a module means adding or removing one
            // of these lines.
            registrator.BindSingleton<IIocContainerConfigurator, ConfigurationModule>();
            registrator.BindSingleton<IIocContainerConfigurator, TuneManager.TcpTunerModule>();
            registrator.BindSingleton<IIocContainerConfigurator, LoggerModule>();
            registrator.BindSingleton<IIocContainerConfigurator, ProtoTunerModule>();
            registrator.BindSingleton<IIocContainerConfigurator, DviInfoModule>();
            registrator.BindSingleton<IIocContainerConfigurator, ComputerSecuritySDK.ComputerSecuritySDKModule>();
            registrator.BindSingleton<IIocContainerConfigurator, ArchiveModule>();
            registrator.BindSingleton<IIocContainerConfigurator, UPnPModule>();
            registrator.BindSingleton<IIocContainerConfigurator, LicenseModule>();
            registrator.BindSingleton<IIocContainerConfigurator, ConfigStorageModule>();
            registrator.BindSingleton<IIocContainerConfigurator, Updater>();
            // CommonConfigModule is closed over UserConfigController. This is the same class that
            // CustomCrestor binds to ICommonConfigController, so the generic module and the
            // interface binding refer to one controller type. Changing one without the other would
            // split them.
            registrator.BindSingleton<IIocContainerConfigurator, CommonConfigModule<UserConfigController>>();
        }
        /// <summary>
        /// Unlike Configure, which only adds configurator modules through an IIocRegistrator, this
        /// step binds interfaces straight to concrete classes through the container creator.
        /// </summary>
        public override void CustomCrestor(IIocContainerCreator iocContainerCreator, IInfrastructureInfoProvider infrastructureInfoProvider)
        {
            iocContainerCreator.SetSingleton<ILoginManagerConfigurationProvider, LoginManagerConfiguration>();
            // SensorService answers for both IServiceProvider and ISensorInfoProvider. Replacing
            // it under one interface leaves the other still pointing at SensorService.
            iocContainerCreator.SetSingleton<IServiceProvider, SensorService>();
            iocContainerCreator.SetSingleton<ISensorInfoProvider, SensorService>();
            iocContainerCreator.SetSingleton<IAudioPlayerConfigurationProvider, AudioPlayerConfig>();
            // SecurityEventsConfig supplies both the event configuration nested in
            // IIGHTcpListenerService and ISecurityEventsConfigProvider. The listener and other
            // consumers therefore read their event settings from the same class.
            iocContainerCreator.SetSingleton<IIGHTcpListenerService.IEventsConfiguration, SecurityEventsConfig>();
            iocContainerCreator.SetSingleton<ISecurityEventsConfigProvider, SecurityEventsConfig>();
            iocContainerCreator.SetSingleton<ISensorStateFactory, CallevelSensorStateFactory>();
            iocContainerCreator.SetSingleton<IServerReserving,  ServerReserver>();
            // RtChannelsManager is registered as both the read side (IRtChannelsProvider) and the
            // control side (IRtChannelsController) of real-time channels. The two bindings must be
            // changed together to keep both sides on one implementation.
            iocContainerCreator.SetSingleton<IRtChannelsProvider, RtChannelsManager>();
            iocContainerCreator.SetSingleton<IRtChannelsController, RtChannelsManager>();
            iocContainerCreator.SetSingleton<ICommonConfigController, UserConfigController>();
            iocContainerCreator.SetSingleton<ICallevelServerDataApiProvider, CallevelServerDataApiProvider>();
        }
        public override void BindMsgProcessors(IMsgProcessorsRegistrator msgProcessorsRegistrator, IInfrastructureInfoProvider infrastructureInfoProvider)
        {
            // The processor is given only as a type argument, and no instance is created in this
            // method. This is the only message processor this module registers.
            msgProcessorsRegistrator.Register<PushServerUpdatePacketRequestProcessor>();
        }

    }
}
