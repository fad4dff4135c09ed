namespace Gardalor.GUI
{
    /// <summary>What the client knows of its login: the server it is logged in to.</summary>
    public class AuthorizationContext
    {
        public string ServerName { get; set; } = string.Empty;
    }

    /// <summary>The client's login context, set when the login succeeds (the server update reads the server's name).</summary>
    public class AuthorizationService
    {
        public static AuthorizationService Instance { get; } = new AuthorizationService();

        public AuthorizationContext Context { get; set; } = new AuthorizationContext();
    }
}
