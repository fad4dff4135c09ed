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
        private static ProductInfo _current;

        public ProductInfo(string productName)
        {
            ProductName = productName;
            _current = this;
        }

        /// <summary>The product that this program's host runs (the last made), else the program's assembly name.</summary>
        public static ProductInfo GetCurrent()
        {
            var entry = System.Reflection.Assembly.GetEntryAssembly();
            return _current ?? new ProductInfo(entry == null ? string.Empty : entry.GetName().Name);
        }

        public string ProductName { get; private set; }
    }
}
