// Stand-in for the browser plug-in runtime's System.Windows.Browser.HtmlPage: the web page that
// hosts the plug-in. No browser hosts this build, so the page is the address given as the
// program's first argument (for example http://host:port/web/index.html?lang=en), else a file
// address of the working folder. Navigating the page loads the plug-in anew, so Navigate starts
// the program again on the new address and ends this one.
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;

namespace System.Windows.Browser
{
    public static class HtmlPage
    {
        public static HtmlDocument Document { get; } = new HtmlDocument(StartAddress());
        public static HtmlWindow Window { get; } = new HtmlWindow();
        public static HtmlElement Plugin { get; } = new HtmlElement();
        public static BrowserInformation BrowserInformation { get; } = new BrowserInformation();

        private static Uri StartAddress()
        {
            var args = Environment.GetCommandLineArgs();
            Uri uri;
            if (args.Length > 1 && Uri.TryCreate(args[1], UriKind.Absolute, out uri))
                return uri;
            return new Uri(Environment.CurrentDirectory + "/");
        }
    }

    public class HtmlDocument
    {
        internal HtmlDocument(Uri documentUri)
        {
            SetAddress(documentUri);
        }

        public Uri DocumentUri { get; private set; }

        public IDictionary<string, string> QueryString { get; private set; }

        internal void SetAddress(Uri uri)
        {
            var query = new Dictionary<string, string>();
            foreach (var pair in uri.Query.TrimStart('?').Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var parts = pair.Split(new[] { '=' }, 2);
                query[Uri.UnescapeDataString(parts[0])] = parts.Length > 1 ? Uri.UnescapeDataString(parts[1]) : string.Empty;
            }
            QueryString = query;
            DocumentUri = uri;
        }
    }

    public class HtmlWindow
    {
        /// <summary>A relative address is taken against the current page.</summary>
        public void Navigate(Uri navigateToUri)
        {
            var document = HtmlPage.Document;
            document.SetAddress(navigateToUri.IsAbsoluteUri ? navigateToUri : new Uri(document.DocumentUri, navigateToUri));
            Process.Start(Assembly.GetEntryAssembly().Location, "\"" + document.DocumentUri + "\"");
            if (Application.Current != null)
                Application.Current.Shutdown();
        }
    }

    /// <summary>The page element that holds the plug-in; the program's window has the focus already.</summary>
    public class HtmlElement
    {
        public void Focus()
        {
        }
    }

    /// <summary>No browser runs this build, so it has no product name.</summary>
    public class BrowserInformation
    {
        public string ProductName
        {
            get { return string.Empty; }
        }
    }
}
