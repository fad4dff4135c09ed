using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Gardalor.ClientServer;
using Gardalor.Config.ConfigAcquiring.Retrival;

namespace Gardalor
{
    // The forms in which the client programs (the players, the tray monitor) were written against the app host: each
    // maps onto ApplicationWorker's modules and its Start/Stop (the program's thread runs the WPF message loop).

    /// <summary>Ends a client program: runs the given command line first when there is one.</summary>
    public interface IApplicationTerminator
    {
        void ExecuteProcessAndExit(string commandLine);
    }

    /// <summary>The app host's terminator in the client programs' form.</summary>
    public class ApplicationTerminator : IApplicationTerminator
    {
        private readonly IAppTerminator _terminator;

        public ApplicationTerminator(IAppTerminator terminator)
        {
            _terminator = terminator;
        }

        public void ExecuteProcessAndExit(string commandLine)
        {
            if (!string.IsNullOrEmpty(commandLine))
                Process.Start(commandLine);
            _terminator.TerminateApplication(0);
        }
    }

    /// <summary>A client program run by GardalorModuleFactory: Construct takes its services, Run shows it, Release ends it.</summary>
    public interface IConstructor
    {
        void Construct(IServiceLocator serviceLocator);

        void Run(IApplicationTerminator appTerminator);

        void Release();
    }

    /// <summary>A module of a client program (the host calls it as any ProductSubmodule).</summary>
    public abstract class PluginModule : ProductSubmodule
    {
    }

    /// <summary>What a client program is started with: its command line; the host registers it as a service.</summary>
    public class ModuleInitializeParams
    {
        public ModuleInitializeParams(string[] args, bool isGuiApplication)
        {
            Args = args ?? new string[0];
            IsGuiApplication = isGuiApplication;
        }

        public string[] Args { get; private set; }

        /// <summary>The program runs a WPF message loop on its main thread.</summary>
        public bool IsGuiApplication { get; private set; }
    }

    /// <summary>Makes the host of a client program's module; GardalorModulesRunner starts the hosts made.</summary>
    public static class GardalorModuleFactory
    {
        public static GardalorModule ConstructForMistyMod<TModule>(IConstructor constructor, ModuleInitializeParams initializeParams)
            where TModule : ProductSubmodule, new()
        {
            var module = new GardalorModule(typeof(TModule).Name, constructor, initializeParams, new TModule());
            GardalorModulesRunner.Add(module);
            return module;
        }
    }

    /// <summary>The host of one client program's module.</summary>
    public class GardalorModule
    {
        private readonly string _name;
        private readonly IConstructor _constructor;
        private readonly ModuleInitializeParams _initializeParams;
        private readonly ProductSubmodule _module;

        internal GardalorModule(string name, IConstructor constructor, ModuleInitializeParams initializeParams, ProductSubmodule module)
        {
            _name = name;
            _constructor = constructor;
            _initializeParams = initializeParams;
            _module = module;
        }

        public ApplicationWorker Worker { get; private set; }

        /// <summary>Registers the module's tree and services (with the start params); the runner starts it.</summary>
        public void Initialize()
        {
            Worker = ApplicationWorker.Create(_module, new ProductServerBuilder(new ConstructorBuilder(_constructor), new ProductInfo(_name)),
                ApplicationWorker.LoadEditionModules(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ApplicationWorker.ModulesFolderName)));
            ((IServiceRegistrator)Worker.ServiceLocator).RegisterInstance(_initializeParams);
        }

        private class ConstructorBuilder : ServerBuilder
        {
            private readonly IConstructor _constructor;

            public ConstructorBuilder(IConstructor constructor)
            {
                _constructor = constructor;
            }

            public void Construct(IServiceLocator serviceLocator)
            {
                _constructor.Construct(serviceLocator);
            }

            public void Run(IAppTerminator appTerminator)
            {
                _constructor.Run(new ApplicationTerminator(appTerminator));
            }

            public void Release()
            {
                _constructor.Release();
            }
        }
    }

    /// <summary>Starts the initialized client program hosts (construct and run each on this thread); Stop releases them.</summary>
    public static class GardalorModulesRunner
    {
        private static readonly List<GardalorModule> Modules = new List<GardalorModule>();

        internal static void Add(GardalorModule module)
        {
            lock (Modules)
                Modules.Add(module);
        }

        public static void Start()
        {
            foreach (var module in Snapshot())
            {
                if (module.Worker == null)
                    throw new InvalidOperationException("A module is started before it is initialized");
                module.Worker.Start();
            }
        }

        public static void Stop()
        {
            foreach (var module in Snapshot())
            {
                if (module.Worker != null)
                    module.Worker.Stop();
            }
        }

        private static List<GardalorModule> Snapshot()
        {
            lock (Modules)
                return new List<GardalorModule>(Modules);
        }
    }

    /// <summary>What the host tells the modules of a program started by SdkApplication.</summary>
    public interface IRuntimeEnvironment : IEnvironment
    {
    }

    /// <summary>Where a ModuleDefinition adds the modules it needs.</summary>
    public class ModuleRegistrator
    {
        private readonly IModuleRegistrator _registrator;

        public ModuleRegistrator(IModuleRegistrator registrator)
        {
            _registrator = registrator;
        }

        public void RegisterSubModule<TModule>() where TModule : ProductSubmodule, new()
        {
            _registrator.AddModule<TModule>();
        }
    }

    /// <summary>Where a ModuleDefinition registers its services.</summary>
    public class ServiceRegistrator
    {
        private readonly IServiceRegistrator _registrator;

        public ServiceRegistrator(IServiceRegistrator registrator)
        {
            _registrator = registrator;
        }

        public void Register<TService, TImplementation>() where TImplementation : TService
        {
            _registrator.RegisterType<TService, TImplementation>();
        }
    }

    /// <summary>A module of a program started by SdkApplication; the host calls it as any ProductSubmodule.</summary>
    public abstract class ModuleDefinition : ProductSubmodule
    {
        public virtual void RegisterSubModules(ModuleRegistrator moduleRegistrator, IRuntimeEnvironment environment)
        {
        }

        public virtual void RegisterServices(ServiceRegistrator serviceRegistrator, IRuntimeEnvironment environment)
        {
        }

        public sealed override void RegisterSubModules(IModuleRegistrator moduleRegistrator, IEnvironment environment)
        {
            RegisterSubModules(new ModuleRegistrator(moduleRegistrator), RuntimeEnvironment.Of(environment));
        }

        public sealed override void RegisterServices(IServiceRegistrator serviceRegistrator, IEnvironment environment)
        {
            RegisterServices(new ServiceRegistrator(serviceRegistrator), RuntimeEnvironment.Of(environment));
        }

        private class RuntimeEnvironment : IRuntimeEnvironment
        {
            public static IRuntimeEnvironment Of(IEnvironment environment)
            {
                return environment as IRuntimeEnvironment ?? new RuntimeEnvironment();
            }
        }
    }

    /// <summary>A program started by SdkApplication: Construct takes its services, Run shows it, Release ends it.</summary>
    public interface IProgramConstructor
    {
        void Construct(IServiceLocator serviceLocator);

        void Run(IAppTerminator appTerminator);

        void Release();
    }
}

namespace appHoster.AppHosting
{
    using Gardalor;

    /// <summary>Resolves the services of a program started by AppHosting.</summary>
    public interface IServiceLocator
    {
        T GetInstance<T>();
    }

    /// <summary>Ends a program started by AppHosting.</summary>
    public interface IAppTerminator
    {
        void Terminate(int exitCode, string reason);
    }

    /// <summary>A program started by AppHosting: Construct takes its services, Run shows it, Release ends it.</summary>
    public interface IAppConstructor
    {
        void Construct(IServiceLocator serviceLocator);

        void Run(IAppTerminator appTerminator);

        void Release();
    }

    /// <summary>What the host tells the modules of a program started by AppHosting.</summary>
    public interface IEnvironment : Gardalor.IEnvironment
    {
    }

    public class AppModuleRegistrator
    {
        private readonly IModuleRegistrator _registrator;

        public AppModuleRegistrator(IModuleRegistrator registrator)
        {
            _registrator = registrator;
        }

        public void RegisterAppModule<TModule>() where TModule : ProductSubmodule, new()
        {
            _registrator.AddModule<TModule>();
        }
    }

    public class AppServiceRegistrator
    {
        private readonly IServiceRegistrator _registrator;
        private readonly List<IDisposable> _releasers;

        public AppServiceRegistrator(IServiceRegistrator registrator, List<IDisposable> releasers)
        {
            _registrator = registrator;
            _releasers = releasers;
        }

        /// <summary>The service resolves to this instance; the host disposes it (when disposable) once the program ends.</summary>
        public void RegisterInstanceOnceReleaser<TService>(TService instance)
        {
            _registrator.RegisterInstance(instance);
            var disposable = instance as IDisposable;
            if (disposable != null)
                lock (_releasers)
                    _releasers.Add(disposable);
        }
    }

    /// <summary>A module of a program started by AppHosting; the host calls it as any ProductSubmodule.</summary>
    public abstract class AppModule : ProductSubmodule
    {
        /// <summary>What the modules registered to be disposed once the program ends.</summary>
        internal static readonly List<IDisposable> Releasers = new List<IDisposable>();

        public virtual void RegisterSubModules(AppModuleRegistrator moduleRegistrator, IEnvironment environment)
        {
        }

        public virtual void RegisterServices(AppServiceRegistrator serviceRegistrator, IEnvironment environment)
        {
        }

        public sealed override void RegisterSubModules(IModuleRegistrator moduleRegistrator, Gardalor.IEnvironment environment)
        {
            RegisterSubModules(new AppModuleRegistrator(moduleRegistrator), AppEnvironment.Of(environment));
        }

        public sealed override void RegisterServices(IServiceRegistrator serviceRegistrator, Gardalor.IEnvironment environment)
        {
            RegisterServices(new AppServiceRegistrator(serviceRegistrator, Releasers), AppEnvironment.Of(environment));
        }

        private class AppEnvironment : IEnvironment
        {
            public static IEnvironment Of(Gardalor.IEnvironment environment)
            {
                return environment as IEnvironment ?? new AppEnvironment();
            }
        }
    }

    /// <summary>Hosts a program on ApplicationWorker: Start constructs and runs it on this thread; its end releases it.</summary>
    public class AppHosting
    {
        private readonly ApplicationWorker _worker;

        private AppHosting(ApplicationWorker worker)
        {
            _worker = worker;
        }

        public static AppHosting CreateForApp<TModule>(IAppConstructor constructor) where TModule : ProductSubmodule, new()
        {
            return new AppHosting(ApplicationWorker.Create<TModule>(
                new ProductServerBuilder(new Builder(constructor), new ProductInfo(typeof(TModule).Name))));
        }

        public void Start()
        {
            _worker.Start();
        }

        public void Stop()
        {
            _worker.Stop();
        }

        private class Builder : ServerBuilder
        {
            private readonly IAppConstructor _constructor;

            public Builder(IAppConstructor constructor)
            {
                _constructor = constructor;
            }

            public void Construct(Gardalor.IServiceLocator serviceLocator)
            {
                _constructor.Construct(new Locator(serviceLocator));
            }

            public void Run(Gardalor.ClientServer.IAppTerminator appTerminator)
            {
                _constructor.Run(new Terminator(appTerminator));
            }

            public void Release()
            {
                _constructor.Release();
                List<IDisposable> releasers;
                lock (AppModule.Releasers)
                {
                    releasers = new List<IDisposable>(AppModule.Releasers);
                    AppModule.Releasers.Clear();
                }
                releasers.ForEach(r => r.Dispose());
            }
        }

        private class Locator : IServiceLocator
        {
            private readonly Gardalor.IServiceLocator _locator;

            public Locator(Gardalor.IServiceLocator locator)
            {
                _locator = locator;
            }

            public T GetInstance<T>()
            {
                if (typeof(T) == typeof(IAppTerminator))
                    return (T)(object)new Terminator(_locator.Resolve<Gardalor.ClientServer.IAppTerminator>());
                return _locator.Resolve<T>();
            }
        }

        private class Terminator : IAppTerminator
        {
            private readonly Gardalor.ClientServer.IAppTerminator _terminator;

            public Terminator(Gardalor.ClientServer.IAppTerminator terminator)
            {
                _terminator = terminator;
            }

            public void Terminate(int exitCode, string reason)
            {
                Logger.LogInfo("The program ends: " + reason);
                _terminator.TerminateApplication(exitCode);
            }
        }
    }
}
