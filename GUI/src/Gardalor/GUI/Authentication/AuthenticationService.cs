using System.Windows;
using Gardalor.Config;
using Gardalor.Util;

namespace Gardalor.GUI.Authentication
{
    /// <summary>What the login window shows: its title and the server it asks a login for.</summary>
    public class AuthenticationWindowParameters
    {
        public AuthenticationWindowParameters(string title, string serverUrl, bool canChangeServer, bool canRememberPassword)
        {
            Title = title;
            ServerUrl = serverUrl;
            CanChangeServer = canChangeServer;
            CanRememberPassword = canRememberPassword;
        }

        public string Title { get; private set; }

        public string ServerUrl { get; private set; }

        public bool CanChangeServer { get; private set; }

        public bool CanRememberPassword { get; private set; }
    }

    /// <summary>Options of the login window.</summary>
    public class AdditionalParameters
    {
        public bool CanRememberPassword { get; set; } = true;
    }

    public interface IAuthenticationService
    {
        /// <summary>Asks the user a login in a modal window; false when the user cancels.</summary>
        bool Authenticate(Window owner, AuthenticationWindowParameters parameters, ref Credentials credentials);

        /// <summary>Asks a login until the owner (IWpfWindow) authorizes it; false when the user cancels.</summary>
        bool Authenticate(Window owner, ICredentialsRequest request, out Credentials credentials);
    }

    /// <summary>What a login is asked for: the title of the login window and the server it is for.</summary>
    public interface ICredentialsRequest
    {
        string Title { get; }

        string ServerUrl { get; }
    }

    /// <summary>A login for an action on one server (the server cannot be changed, the password is not kept).</summary>
    public class CredentialsRequest : AuthenticationWindowParameters, ICredentialsRequest
    {
        public CredentialsRequest(string title, string serverUrl) : base(title, serverUrl, false, false)
        {
        }
    }

    /// <summary>A window that asks a login for an action and decides whether the login may do it.</summary>
    public interface IWpfWindow
    {
        bool TryAuthorize(Credentials credentials);
    }

    /// <summary>Asks logins in the login window (ConnectToServerView) and keeps them in the login history.</summary>
    public class AuthenticationService : IAuthenticationService
    {
        private readonly AuthHistoryController _authHistoryController;

        public AuthenticationService(AuthHistoryController authHistoryController, object selfDiagnostics)
        {
            _authHistoryController = authHistoryController;
            SelfDiagnostics = selfDiagnostics;
        }

        /// <summary>The diagnostics of the client that asks (kept for the login window's owner).</summary>
        public object SelfDiagnostics { get; private set; }

        public bool Authenticate(Window owner, AuthenticationWindowParameters parameters, ref Credentials credentials)
        {
            var view = new ConnectToServerView(_authHistoryController, new AdditionalParameters { CanRememberPassword = parameters.CanRememberPassword })
            {
                Title = parameters.Title,
                Owner = owner
            };
            var initial = credentials ?? new Credentials();
            if (!string.IsNullOrEmpty(parameters.ServerUrl))
            {
                initial.ServerIp = UrlHelper.GetHostFromUrl(parameters.ServerUrl);
                initial.ServerPort = UrlHelper.GetPortFromUrl(parameters.ServerUrl, Credentials.DefaultPort);
            }
            view.SetCredentialsAndLoadLastPass(initial, true);
            view.IsServerEditable = parameters.CanChangeServer;
            if (view.ShowDialog() != true)
                return false;
            credentials = view.Credentials;
            view.SaveLastConnectionData();
            return true;
        }

        public bool Authenticate(Window owner, ICredentialsRequest request, out Credentials credentials)
        {
            var parameters = request as AuthenticationWindowParameters ?? new CredentialsRequest(request.Title, request.ServerUrl);
            credentials = null;
            var authorizer = owner as IWpfWindow;
            while (Authenticate(owner, parameters, ref credentials))
            {
                if (authorizer == null || authorizer.TryAuthorize(credentials))
                    return true;
            }
            credentials = null;
            return false;
        }
    }
}
