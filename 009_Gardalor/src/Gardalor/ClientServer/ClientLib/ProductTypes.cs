using System;

namespace Gardalor.ClientServer.ClientLib
{
    /// <summary>The product type and configuration protocol of this client (ProductApi).</summary>
    public class ProductTypeInfo
    {
        public string GetProductType()
        {
            return ProductApi.ProductType;
        }

        /// <summary>The protocol that a server must report in ServerInfo.ConfigurationProtocolVersion.</summary>
        public string GetConfigurationProtocolVersionNumber()
        {
            return ProductApi.GetCurrent().GetProductType();
        }
    }

    /// <summary>Compares the client's product with a server's.</summary>
    public class ProductTypeComparer
    {
        /// <summary>
        /// The server's product type is the part of its protocol before '-' (null: a server that does not tell it,
        /// which is taken as the same product); it must equal the client's.
        /// </summary>
        public ProductTypeComparationResult GetComparationResult(ProductTypeInfo clientInfo, string serverProductType,
            string serverProtocolVersion, string serverVersionText, string differentProductMessage)
        {
            var serverType = serverProductType;
            if (string.IsNullOrEmpty(serverType) && !string.IsNullOrEmpty(serverProtocolVersion))
                serverType = serverProtocolVersion.Split('-')[0];
            bool same = string.IsNullOrEmpty(serverType) || string.Equals(serverType, clientInfo.GetProductType(), StringComparison.OrdinalIgnoreCase);
            return new ProductTypeComparationResult(same, same ? string.Empty : string.Format(differentProductMessage ?? "{0}", serverVersionText));
        }
    }

    public class ProductTypeComparationResult
    {
        private readonly bool _same;
        private readonly string _message;

        public ProductTypeComparationResult(bool same, string message)
        {
            _same = same;
            _message = message;
        }

        public bool ProductsAreTheSame()
        {
            return _same;
        }

        public string GetComparationResultMessage()
        {
            return _message;
        }
    }

    /// <summary>The server could not be reached.</summary>
    [Serializable]
    public class ServerConnectionException : GardalorException
    {
        public ServerConnectionException(string message, Exception innerException) : base(message, innerException) { }

        protected ServerConnectionException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }
}
