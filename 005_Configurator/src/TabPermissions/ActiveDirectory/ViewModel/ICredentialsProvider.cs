/*
 * Credentials as user name and password; the provider uses the Try pattern with an out argument.
 */
namespace Configurator.TabPermissions.ActiveDirectory.ViewModel
{
    internal interface ICredentials
    {
        string FullUserName { get; }
        string Password { get; }
    }
    
    internal interface ICredentialsProvider
    {
        bool TryGetCredentials(out ICredentials credentials);
    }
}
