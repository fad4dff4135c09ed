using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Gardalor.ClientServer;
using Gardalor.Config.ConfigAcquiring.Retrival;

namespace Gardalor
{
    /// <summary>
    /// The program that the app host runs: Construct takes its services from the locator, Run starts it (and may
    /// end the program through the terminator), Release stops it once the program ends.
    /// </summary>
    public interface ServerBuilder
    {
        void Construct(IServiceLocator serviceLocator);

        void Run(IAppTerminator appTerminator);

        void Release();
    }

    /// <summary>A program's builder with the product it belongs to: it logs the program's steps under the product's name.</summary>
    public class ProductServerBuilder : ServerBuilder
    {
        private readonly ServerBuilder _builder;
        private readonly IMcLogger _logger;

        public ProductServerBuilder(ServerBuilder builder, IProductInfo productInfo)
        {
            _builder = builder;
            ProductInfo = productInfo;
            _logger = Logger.CreateLogger(productInfo.ProductName);
        }

        public IProductInfo ProductInfo { get; private set; }

        public void Construct(IServiceLocator serviceLocator)
        {
            _logger.LogInfo(ProductInfo.ProductName + ": construct");
            _builder.Construct(serviceLocator);
        }

        public void Run(IAppTerminator appTerminator)
        {
            _logger.LogInfo(ProductInfo.ProductName + ": run " + Environment.CommandLine);
            _builder.Run(appTerminator);
        }

        public void Release()
        {
            _logger.LogInfo(ProductInfo.ProductName + ": release");
            _builder.Release();
        }
    }

    /// <summary>
    /// The app host. Create registers the program's module (TModule), the modules it adds, and the edition
    /// modules found in the Modules folder beside the program (every ProductSubmodule class of each assembly
    /// there); Run constructs and runs the builder, serves until the program is terminated (IAppTerminator, or
    /// Ctrl+C), then releases it. A program terminated with a code other than 0 exits with that code.
    /// The container resolves, besides the modules' services, IServiceLocator, IProductInfo, AppTerminator /
    /// IAppTerminator, IProductRequestProcessorsLocator (the processors that the modules registered) and
    /// IPlatformServicesProvider (the machine's services).
    /// </summary>
    public class ApplicationWorker
    {
        public const string ModulesFolderName = "Modules";

        private readonly ProductServerBuilder _builder;
        private readonly ServiceContainer _container = new ServiceContainer();
        private readonly ProductRequestProcessorsLocator _processors = new ProductRequestProcessorsLocator();
        private readonly AppTerminator _terminator = new AppTerminator();
        private readonly List<ProductSubmodule> _modules = new List<ProductSubmodule>();

        private ApplicationWorker(ProductServerBuilder builder)
        {
            _builder = builder;
        }

        public static ApplicationWorker Create<TModule>(ProductServerBuilder builder) where TModule : ProductSubmodule, new()
        {
            return Create(new TModule(), builder, LoadEditionModules(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ModulesFolderName)));
        }

        internal static ApplicationWorker Create(ProductSubmodule module, ProductServerBuilder builder, IEnumerable<ProductSubmodule> editionModules)
        {
            var worker = new ApplicationWorker(builder);
            worker.RegisterModules(module, editionModules);
            return worker;
        }

        /// <summary>The modules in the order of their registration.</summary>
        public IList<ProductSubmodule> Modules
        {
            get { return _modules.AsReadOnly(); }
        }

        public IServiceLocator ServiceLocator
        {
            get { return _container; }
        }

        public void Run()
        {
            int exitCode = 0;
            var ended = new ManualResetEvent(false);
            _terminator.TerminationRequested += code =>
            {
                exitCode = code;
                ended.Set();
            };
            ConsoleCancelEventHandler cancel = (sender, e) =>
            {
                e.Cancel = true;
                _terminator.TerminateApplication(0);
            };
            Console.CancelKeyPress += cancel;
            try
            {
                _builder.Construct(_container);
                _builder.Run(_terminator);
                ended.WaitOne();
            }
            catch (Exception e)
            {
                Logger.LogException(e, _builder.ProductInfo.ProductName + " stopped by an error");
                throw;
            }
            finally
            {
                Console.CancelKeyPress -= cancel;
                try
                {
                    _builder.Release();
                }
                catch (Exception e)
                {
                    Logger.LogException(e, _builder.ProductInfo.ProductName + ": release failed");
                }
            }
            if (exitCode != 0)
                Environment.Exit(exitCode);
        }

        /// <summary>
        /// Starts a program whose thread runs its own message loop (a WPF client): constructs and runs the builder
        /// on the calling thread and returns; Stop releases it. A termination through the terminator releases it too.
        /// </summary>
        public void Start()
        {
            _terminator.TerminationRequested += code => Stop();
            _builder.Construct(_container);
            _builder.Run(_terminator);
        }

        /// <summary>Releases the builder that Start ran (once).</summary>
        public void Stop()
        {
            if (_stopped)
                return;
            _stopped = true;
            try
            {
                _builder.Release();
            }
            catch (Exception e)
            {
                Logger.LogException(e, _builder.ProductInfo.ProductName + ": release failed");
            }
        }

        private bool _stopped;

        /// <summary>
        /// Registers the module tree: each module after the modules it adds, each module class once, the edition
        /// modules last; then the services of every module in that order, then their request processors.
        /// </summary>
        internal void RegisterModules(ProductSubmodule root, IEnumerable<ProductSubmodule> editionModules)
        {
            var environment = new HostEnvironment();
            var seen = new HashSet<Type>();
            foreach (var module in new[] { root }.Concat(editionModules))
                AddModuleTree(module, environment, seen);

            _container.RegisterInstance<IServiceLocator>(_container);
            _container.RegisterInstance<IProductInfo>(_builder.ProductInfo);
            _container.RegisterInstance(_terminator);
            _container.RegisterInstance<IAppTerminator>(_terminator);
            _container.RegisterInstance<IProductRequestProcessorsLocator>(_processors);
            _container.RegisterType<IPlatformServicesProvider, PlatformServicesProvider>();
            ServicesProvider.Instance.ServiceLocator = _container;

            foreach (var module in _modules)
                module.RegisterServices(_container, environment);
            foreach (var module in _modules)
                module.RegisterRequestProcessors(_processors, environment);
        }

        private void AddModuleTree(ProductSubmodule module, IEnvironment environment, HashSet<Type> seen)
        {
            if (!seen.Add(module.GetType()))
                return;
            var subModules = new ModuleRegistrator();
            module.RegisterSubModules(subModules, environment);
            foreach (var subModule in subModules.Modules)
                AddModuleTree(subModule, environment, seen);
            _modules.Add(module);
        }

        /// <summary>An instance of each concrete ProductSubmodule class of each assembly in the folder.</summary>
        internal static IEnumerable<ProductSubmodule> LoadEditionModules(string folder)
        {
            if (!Directory.Exists(folder))
                yield break;
            foreach (var file in Directory.GetFiles(folder, "*.dll").OrderBy(f => f, StringComparer.OrdinalIgnoreCase))
            {
                var assembly = Assembly.LoadFrom(file);
                foreach (var type in assembly.GetTypes().Where(t => typeof(ProductSubmodule).IsAssignableFrom(t) && !t.IsAbstract && !t.ContainsGenericParameters))
                {
                    Logger.LogInfo("Edition module " + type.FullName + " from " + file);
                    yield return (ProductSubmodule)Activator.CreateInstance(type, true);
                }
            }
        }

        private class ModuleRegistrator : IModuleRegistrator
        {
            public readonly List<ProductSubmodule> Modules = new List<ProductSubmodule>();

            public void AddModule<TModule>() where TModule : ProductSubmodule, new()
            {
                Modules.Add(new TModule());
            }
        }

        private class HostEnvironment : IEnvironment
        {
        }

        private class ProductRequestProcessorsLocator : RequestProcessorsLocator, IRequestProcessorRegistrator
        {
        }
    }
}
