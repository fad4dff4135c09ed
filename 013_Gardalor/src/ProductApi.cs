namespace Gardalor
{
    /// <summary>
    /// The product that this build is: its type, which also names the version of the configuration protocol
    /// (a client configures only servers whose ConfigurationProtocolVersion equals it).
    /// </summary>
    public class ProductApi
    {
        public const string ProductType = "LtvGorizont";
        public const int ConfigurationProtocolVersionNumber = 1;

        private static readonly ProductApi Current = new ProductApi();

        public static ProductApi GetCurrent()
        {
            return Current;
        }

        /// <summary>The version of this build (the server's, in the server).</summary>
        public string GetServerVersion()
        {
            return typeof(ProductApi).Assembly.GetName().Version.ToString();
        }

        public string GetProductType()
        {
            return ProductType + "-" + ConfigurationProtocolVersionNumber;
        }
    }
}
