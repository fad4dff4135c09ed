/*
 * Gets a server's IP for display by asking the update view model for the IP of the bound server
 * id. A missing view model or id gives an empty string instead of an exception.
 */
using System;
using GUISDK;

namespace Configurator.ServerUpdate
{
    internal class ServerIpFromUpdateStateAndIdConverter : MultiValueConverter<ServerUpdateControlViewModel, Guid?, string>
    {
        #region реализация MultiValueConverter<ServerUpdateControlViewModel, Guid?, string>

        protected override string Convert(ServerUpdateControlViewModel value1, Guid? value2)
        {
            if (value1 == null)
            {
                return string.Empty;
            }
            if (value2 == null)
            {
                return string.Empty;
            }
            return value1.GetServerIpById(value2.Value);
        }
        #endregion
    }
}
