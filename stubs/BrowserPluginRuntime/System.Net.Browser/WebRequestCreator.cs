// Stand-in for the browser plug-in runtime's System.Net.Browser.WebRequestCreator: there the
// "client HTTP" stack sends requests itself instead of through the browser. Here it is the
// framework's own HTTP stack. Its creator is taken directly (the framework's internal
// System.Net.HttpRequestCreator), because registering ClientHttp for "http:" replaces the
// framework's entry on Mono, and asking the registry again would come back here.
namespace System.Net.Browser
{
    public static class WebRequestCreator
    {
        public static IWebRequestCreate ClientHttp { get; } = new ClientHttpCreator();

        private class ClientHttpCreator : IWebRequestCreate
        {
            private readonly IWebRequestCreate _frameworkHttp = (IWebRequestCreate)Activator.CreateInstance(
                typeof(WebRequest).Assembly.GetType("System.Net.HttpRequestCreator", true), true);

            public WebRequest Create(Uri uri)
            {
                return _frameworkHttp.Create(uri);
            }
        }
    }
}
