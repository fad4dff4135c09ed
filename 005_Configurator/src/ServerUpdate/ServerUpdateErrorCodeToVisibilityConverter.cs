/*
 * Shows an error indicator for any update error code other than NoError. With no error the element
 * is Collapsed and takes no layout space.
 */
using System.Windows;
using Gardalor.ServerUpdate;
using GUISDK;

namespace Configurator.ServerUpdate
{
    public class ServerUpdateErrorCodeToVisibilityConverter : ValueConverter<ServerUpdateErrors, Visibility>
    {
        protected override Visibility Convert(ServerUpdateErrors error)
        {
            var hasError = error != ServerUpdateErrors.NoError;
            return hasError ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
