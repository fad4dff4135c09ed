/*
 * Supplies the standalone application's dependency-injection setup. It adds
 * ServerWethermonitoringModule as a Ninject submodule and registers one prebuilt
 * AutostartInstaller for the Gardalor installation type. App passes this module to
 * GardalorServerApplication.Create when it builds the server, and neither method uses its
 * environment argument.
 */
using System.Windows.Forms;
using Gardalor.Server;
using Ninject;
using Gardalor.GUI;
using Gardalor.FileSystem.GUI;
using Gardalor.Server.Storages.Access;
using Gardalor.Server.Storages.Files.Access.FilterText;
using Gardalor.Server.Entities.Archive;
using Gardalor.Server.Storages.Configuration;
using Gardalor.Server.GUI;
using Gardalor.Server.LicenseHelper;
using Gardalor.Server.PostArchiving;
using Gardalor.Server.QuerySystem.Archive;
using Gardalor.Server.QuerySystem.Archive.Object;
using Gardalor.Server.QuerySystem.Configuration;
using Gardalor.Server.SelfDiagnostic;
using Gardalor.Server.Storages.Archive;
using Gardalor.Server.Storages.Configuration.SelfDiagnostics;
using Gardalor.Server.Storages.Files;
using Gardalor.Server.Storages.Files.Access.Temporary;
using Gardalor.Server.Storages.Files.Access.Wrap;
using Gardalor.Server.Storages.Topology;
using Gardalor.Server.Utils;
using Localization;
using Gardalor.Server.Storages.Configuration.Interfaces;
using SelfDiagnostics;
using Gardalor.Server.Storages.Files.DataStorage;
using Gardalor.Server.Storages.Files.Reader;
using Gardalor.Server.ServerRoles;
using Gardalor.ServerManager;
using Gardalor.Server.Storages.Files.Backup;
using Gardalor.Server.Utils.TemperatureSensors;
using Gardalor.Server.Statuses;
using Gardalor.Server.Client.GuardModule;
using Gardalor.Server.Livestream.Common.Archive;
using Gardalor.Server.Livestream.Common.Device;
using Gardalor.Server.Livestream.Common.Device.Information.Devices;
using Gardalor.Server.Livestream.Common.Licensing;
using Gardalor.Server.Livestream.Common.System;
using Gardalor.Server.Livestream.Common.System.AccessHelpers;
using Gardalor.Server.Livestream.Common.System.Timeline.Timebase;
using Gardalor.Server.Livestream.Server.Device.DataStorage.Archive;
using Gardalor.Server.Livestream.Server.Device.PartialControl.Acquisition;
using SystemTime = Gardalor.Server.Livestream.Common.System.SystemTime;

namespace DordeTec
{
    public class StandaloneModule : Module
    {
        /// <summary>
        /// Submodules are registered by type, so the registrator constructs
        /// ServerWethermonitoringModule itself.
        /// </summary>
        public override void RegisterSubModules(IModuleRegistrator moduleRegistrator, IEnvironment environment)
        {
            moduleRegistrator.RegisterNinjectModule<ServerWethermonitoringModule>();
        }

        /// <summary>
        /// The installer is constructed here, during registration, rather than created when first
        /// requested.
        /// </summary>
        public override void RegisterServices(IServiceRegistrator serviceRegistrator, IEnvironment environment)
        {
            // A single instance is registered, so every consumer shares the same installer for
            // InstallationTypes.Gardalor.
            serviceRegistrator.RegisterInstance(new AutostartInstaller(InstallationTypes.Gardalor));
        }
    }
}
