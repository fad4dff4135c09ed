/*
 * Sets up the smoke and fire detector plugin in the host and provides its analyst client.
 * Initialize stores the host's app info in shared settings, then registers two real-time
 * visualisers and the analyst client. Both visualisers are tied to a Guid that matches the one on
 * SmokeFireAnalystClient. SetSettings opens the settings editor on a copy of the channel settings
 * and returns new PluginSettings only when the dialog is accepted.
 */
using Gardalor;
using Gardalor.Analysis;
using Gardalor.GUI;
using GUISDK;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using Localization;
using Strings = Localization.Strings;
using SmokeFireDetector.Client.Configurator;
using SmokeFireDetectorLogic;
using MenuAction = Gardalor.GUI.MenuAction;

/// <summary>
/// Interaction logic for App.xaml
/// </summary>
public partial class SmokeFireDetectorApp : Application
{
	public SmokeFireDetectorApp()
	{
		InitializeComponent();
	}
}

[Guid("29962209-E2C7-4B0A-AC2A-A1581FD4EE4F")]
public class SmokeFireDetectorPlugin : IPlugin
{
	public Guid Id => new Guid("29962209-E2C7-4B0A-AC2A-A1581FD4EE4F");

	public string Name => Strings.Plugins.SmokeFireDetector.PluginName + ". Client.";

    public string Manufacturer => "Northbridge Video";

	public void Initialize(IPluginHost host)
	{
		// The app info is stored before anything is registered, so later code that reads
		// CommonSettings already finds it set.
		CommonSettings.CommonSettings.AppInfo = host.GetAppInfo();

		// This single Guid is the same as the Guid attribute on SmokeFireAnalystClient, so both
		// visualisers attach to that client.
		List<Guid> supportedClients = new List<Guid>
		{
			new Guid("F41B3543-2738-4D8B-9FCE-E2399A7E9220")
		};

		host.RegisterRTVisualizer(typeof(FireEventVisualiser), supportedClients);

		host.RegisterRTVisualizer(typeof(SmokeEventVisualiser), supportedClients);

		host.RegisterAnalystClient(typeof(SmokeFireAnalystClient));

	}


}

[PluginHasSettings]
[PluginGUILocalizedName("Plugins.SmokeFireDetector.PluginName")]
[Guid("F41B3543-2738-4D8B-9FCE-E2399A7E9220")]
public class SmokeFireAnalystClient : IVideoAnalystClient
{
    public PluginSettings SetSettings(Guid channel, ISettingsHost settingsHost, PluginSettings settings, object decodingService)
    {
        // A null or foreign settings object fails the type test and is replaced with defaults in
        // the caller's own PluginSettings, even if the dialog is later cancelled.
        if (!(settings.channelSpecificSettings is SmokeFireDetectorSettings))
        {
            settings.channelSpecificSettings = SmokeFireDetectorSettings.DefaultSettings();
        }

        var source = (SmokeFireDetectorSettings)settings.channelSpecificSettings;
        // The editor changes the object it is given through its bound radio buttons, so working on
        // a copy leaves the source unchanged on cancel.
        var copy = source.CreateCopy();

        if (SmokeFireDetectorSettingsEditor.UpdateSettings(channel, settingsHost, ref copy))
        {
            return new PluginSettings
            {
                generalSettings = settings.generalSettings,
                channelSpecificSettings = copy
            };
        }

        // On cancel the caller's object comes back, including any defaults filled in above.
        return settings;
    }

	public List<VideoAnalystZone> GetZones(object channelSpecificSettings)
	{
        return new List<VideoAnalystZone>();
    }

	public bool NeedFrameDecodingService()
	{
		return false;
	}

}
