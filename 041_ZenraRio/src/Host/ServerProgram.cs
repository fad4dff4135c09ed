using Gardalor;
using Gardalor.Config.ConfigAcquiring.Retrival;

namespace ZenraRio
{
    /// <summary>The main server's start: the server host run by the app host with the server's module.</summary>
    class ServerProgram
    {
        static int Main()
        {
            IProductInfo productInfo = new ProductInfo("ZenraRio");
            var serverBuilder = ApplicationWorker.Create<ServerInstallationModule>(
                new ProductServerBuilder(new ServerHost(), productInfo));
            serverBuilder.Run();
            return 0;
        }
    }
}
