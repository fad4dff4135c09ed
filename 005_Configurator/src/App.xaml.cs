using System.Windows;
using Gardalor;
using Gardalor.Config.ConfigAcquiring.Retrival;
using Gardalor.GUI;

namespace Configurator
{
    /// <summary>
    /// The configurator program: starts the client's plug-in host, then the app host with ConfiguratorModule, which runs
    /// ConfiguratorConstructor (the login window, then the editor) on this thread; on exit the host releases it.
    /// </summary>
    public partial class App : Application
    {
        public const string ProductName = "LtvGorizontConfigurator";

        private ApplicationWorker _worker;

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            ClientPluginHost.Start(ProductName, ProductApi.ProductType, null);
            _worker = ApplicationWorker.Create<ConfiguratorModule>(
                new ProductServerBuilder(new ConfiguratorConstructor(), new ProductInfo(ProductName)));
            _worker.Start();
        }

        protected override void OnExit(ExitEventArgs e)
        {
            _worker?.Stop();
            base.OnExit(e);
        }
    }
}
