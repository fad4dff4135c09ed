using Gardalor.ClientServer;
using Gardalor.Config.ConfigAcquiring.Retrival;

namespace Gardalor.GUI
{
    /// <summary>
    /// Hosts a client program written against the SDK on ApplicationWorker: Create registers its module tree (with the
    /// start settings as a service); InitializeGui constructs and runs it on the WPF thread; the WPF application's
    /// exit releases it.
    /// </summary>
    public class SdkApplication
    {
        private readonly ApplicationWorker _worker;

        private SdkApplication(ApplicationWorker worker)
        {
            _worker = worker;
        }

        public static SdkApplication Create<TModule>(IProgramConstructor constructor, LoadAppSettings settings)
            where TModule : ProductSubmodule, new()
        {
            var worker = ApplicationWorker.Create<TModule>(new ProductServerBuilder(new Builder(constructor), new ProductInfo(typeof(TModule).Name)));
            ((IServiceRegistrator)worker.ServiceLocator).RegisterInstance(settings);
            return new SdkApplication(worker);
        }

        public void InitializeGui()
        {
            var application = System.Windows.Application.Current;
            if (application != null)
                application.Exit += (sender, e) => _worker.Stop();
            _worker.Start();
        }

        private class Builder : ServerBuilder
        {
            private readonly IProgramConstructor _constructor;

            public Builder(IProgramConstructor constructor)
            {
                _constructor = constructor;
            }

            public void Construct(IServiceLocator serviceLocator)
            {
                _constructor.Construct(serviceLocator);
            }

            public void Run(IAppTerminator appTerminator)
            {
                _constructor.Run(appTerminator);
            }

            public void Release()
            {
                _constructor.Release();
            }
        }
    }

    /// <summary>What a program started by SdkApplication is started with; the host registers it as a service.</summary>
    public class LoadAppSettings : ModuleInitializeParams
    {
        public LoadAppSettings(string[] args, bool isGuiApplication)
            : base(args, isGuiApplication)
        {
        }
    }
}
