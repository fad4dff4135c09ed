namespace MiteNo
{
    using System;
    using System.Linq;
    using System.ServiceModel;
    using CalraTec;

    /// <summary>
    /// What the plug-in's parts share: the employee's full name as events show it, and the client of
    /// the access-control service.
    /// </summary>
    static class MiteNoCommon
    {
        /// <summary>
        /// Last, first and second name, as the service's staff lists give them; blank parts are left
        /// out.
        /// </summary>
        public static string GetEmployeeFullName(string firstName, string secondName, string lastName)
        {
            return string.Join(" ", new[] { lastName, firstName, secondName }.Where(part => !string.IsNullOrWhiteSpace(part)).Select(part => part.Trim()));
        }

        /// <summary>
        /// A client of the service at the settings' server, signed in with their user and password
        /// (HTTP basic authentication).
        /// </summary>
        public static LNetworkServiceClient CreateAuthorizedClient(BeltaNoGeneralSettings settings)
        {
            var binding = new BasicHttpBinding(BasicHttpSecurityMode.TransportCredentialOnly) { MaxReceivedMessageSize = 16 * 1024 * 1024 };
            binding.Security.Transport.ClientCredentialType = HttpClientCredentialType.Basic;
            var client = new LNetworkServiceClient(binding, new EndpointAddress(GetServiceUri(settings.ServerPath)));
            client.ClientCredentials.UserName.UserName = settings.UserName;
            client.ClientCredentials.UserName.Password = settings.Password;
            return client;
        }

        /// <summary>
        /// The service's address: the server path is a host (with its port, e.g. "10.0.0.5:8080"),
        /// whose service answers at /LNetworkService, or the whole address.
        /// </summary>
        public static Uri GetServiceUri(string serverPath)
        {
            return serverPath.Contains("://") ? new Uri(serverPath) : new Uri("http://" + serverPath.Trim() + "/LNetworkService");
        }
    }
}
