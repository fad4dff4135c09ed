namespace Gardalor.Config.ConfigAcquiring.Retrival
{
    /// <summary>What the app host knows of the product it runs.</summary>
    public interface IProductInfo
    {
        /// <summary>The product's name, under which it logs.</summary>
        string ProductName { get; }
    }

    public class ProductInfo : IProductInfo
    {
        public ProductInfo(string productName)
        {
            ProductName = productName;
        }

        public string ProductName { get; private set; }
    }
}
