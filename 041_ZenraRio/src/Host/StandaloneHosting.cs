using System;
using Gardalor.ClientServer;
using Gardalor.Config.ConfigAcquiring.Retrival;

// The server as another program runs it in its own process (the standalone host, 021), in the form that program calls
// it (missing from the repository, written from its callers): the program's builder nests the server host (AppBuilder
// is ServerHost) and the application runs both on the app host with the server's modules.

namespace Gardalor.Server
{
    /// <summary>A program's builder on the server application: Construct takes its services, Run starts it, Release ends it.</summary>
    public interface IAppBuilder
    {
        void Construct(IServiceLocator serviceLocator);

        void Run(AppTerminator appTerminator);

        void Release();
    }

    /// <summary>The licence tables of the server that a builder runs (the server host's IServerLifecycle, as the standalone host names it).</summary>
    public interface IBuilderController
    {
        int[] K2Arr1 { get; }

        int[] K2Arr2 { get; }
    }

    /// <summary>The server host as a builder that another program's builder nests.</summary>
    public class AppBuilder : ServerHost, IBuilderController
    {
        public void Run(AppTerminator appTerminator)
        {
            ((ServerBuilder)this).Run(appTerminator);
        }
    }

    /// <summary>The command line that the server application is started with; the application registers it as a service.</summary>
    public class ApplicationControllerCommandLineParameters : ModuleInitializeParams
    {
        public ApplicationControllerCommandLineParameters(string[] args, bool isGuiApplication)
            : base(args, isGuiApplication)
        {
        }
    }

    /// <summary>
    /// Runs the server in the calling program: the server's modules (ServerInstallationModule) and the program's module on
    /// the app host, and the program's builder, which constructs and runs the server host it nests. Start runs it on the
    /// calling thread and returns; Stop releases it. A termination through the terminator releases it too, and hands the
    /// exit code to the program's handler (UseInStandalone).
    /// </summary>
    public class GardalorServerApplication
    {
        private readonly ApplicationWorker _worker;
        private readonly Builder _builder;

        private GardalorServerApplication(ApplicationWorker worker, Builder builder)
        {
            _worker = worker;
            _builder = builder;
        }

        /// <summary>The application made last in this program.</summary>
        public static GardalorServerApplication Current { get; private set; }

        public static GardalorServerApplication Create<TModule>(IAppBuilder appBuilder, ApplicationControllerCommandLineParameters parameters)
            where TModule : ProductSubmodule, new()
        {
            var builder = new Builder(appBuilder);
            var worker = ApplicationWorker.Create<ServerWithModule<TModule>>(new ProductServerBuilder(builder, new ProductInfo(typeof(TModule).Name)));
            ((IServiceRegistrator)worker.ServiceLocator).RegisterInstance<ModuleInitializeParams>(parameters);
            return Current = new GardalorServerApplication(worker, builder);
        }

        public void Start()
        {
            _worker.Start();
        }

        public void Stop(int exitCode, string reason)
        {
            Logger.LogInfo("The server application stops with code " + exitCode + ": " + reason);
            _worker.Stop();
        }

        /// <summary>The program's handler of the server's termination, with its exit code.</summary>
        public void UseInStandalone(Action<int> onTerminated)
        {
            _builder.Terminated += onTerminated;
        }

        private class ServerWithModule<TModule> : ProductSubmodule where TModule : ProductSubmodule, new()
        {
            public override void RegisterSubModules(IModuleRegistrator moduleRegistrator, IEnvironment environment)
            {
                moduleRegistrator.AddModule<ServerInstallationModule>();
                moduleRegistrator.AddModule<TModule>();
            }
        }

        private class Builder : ServerBuilder
        {
            private readonly IAppBuilder _appBuilder;

            public Builder(IAppBuilder appBuilder)
            {
                _appBuilder = appBuilder;
            }

            public event Action<int> Terminated;

            public void Construct(IServiceLocator serviceLocator)
            {
                _appBuilder.Construct(serviceLocator);
            }

            public void Run(IAppTerminator appTerminator)
            {
                var terminator = (AppTerminator)appTerminator;
                terminator.TerminationRequested += code => Terminated?.Invoke(code);
                _appBuilder.Run(terminator);
            }

            public void Release()
            {
                _appBuilder.Release();
            }
        }
    }
}
