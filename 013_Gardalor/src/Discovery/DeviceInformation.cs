/*
 * Plain record of a discovered device: network address, brand, model, ports, media path and
 * default credentials, all kept as strings.
 */
namespace Gardalor.Discovery
{
    public class DeviceInformation
    {
        #region Members
        public string IpAddress;
        public string BrandName;
        public string ModelName;
        public string CgiPort;
        public string MediaPath;
        public string DefaultLogin;
        public string DefaultPassword;
        #endregion
    }
}
