/*
 * Entry point: runs the gateway builder, wrapped in a product server builder, with the TalroRel
 * module, and returns 0 when Run returns.
 */
using Gardalor;
using Gardalor.Config.ConfigAcquiring.Retrival;

namespace TalroRel
{
    class Program
    {
        static int Main()
        {
            IProductInfo productInfo = new ProductInfo("TalroRel");
            var serverBuilder = ApplicationWorker.Create<TalroRelModule>(
               new ProductServerBuilder(new GatewayServerBuilder(), productInfo));
            serverBuilder.Run();
            return 0;
        }
    }
}
