using Localization.Strings.Configurator.CamDiscovery;
using System;

namespace Configurator.CamDiscovery
{
    static class Util
    {
        public static void OpenHyperlink(Uri uri)
        {
            string link = string.Format("http://{0}", uri);
            try
            {
                System.Diagnostics.Process.Start("iexplore.exe", link);
            }
            catch (Exception ex)
            {
                ex.ExceptionHandle();
                try
                {
                    System.Diagnostics.Process.Start(link);
                }
                catch (Exception exc)
                {
                    exc.ExceptionHandle();
                }
            }
        }
    }
}
