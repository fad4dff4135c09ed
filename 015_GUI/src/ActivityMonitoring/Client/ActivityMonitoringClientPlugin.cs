using System;
using System.Runtime.InteropServices;
using Gardalor;
using Strings = Localization.Strings;

namespace ActivityMonitoring.Client
{
    /// <summary>
    /// The activity monitoring's client half: registers its analyst client (the settings dialog of the analyst's zones);
    /// its report (ActivityReport) attaches to the same analyst.
    /// </summary>
    [Guid("772436A9-A0A7-42CA-9D32-D90551E5CF51")]
    public class ActivityMonitoringClientPlugin : IPlugin
    {
        public Guid Id
        {
            // This must stay equal to the Guid attribute on the class.
            get { return new Guid("772436A9-A0A7-42CA-9D32-D90551E5CF51"); }
        }

        public string Name
        {
            get { return Strings.Plugins.ActivityMonitoring.PluginName + ". Client."; }
        }

        public string Manufacturer
        {
            get { return "LtvGorizont SDK"; }
        }

        public void Initialize(IPluginHost host)
        {
            host.RegisterAnalystClient(typeof(ActivityMonitoringAnalystClient));
        }
    }
}
