/*
 * Plugin entry point that the host reaches through IPlugin. It reports the plugin's fixed
 * identity, name and manufacturer. On Initialize it stores shared logging and app info, then
 * registers the client-side visualizer, menu item and two analyst clients with the host.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Gardalor;
using AutoVPRSPlugin;
using Localization;
using Strings = Localization.Strings;
using PlateRecognition.Client.CarDatabase;
using PlateRecognition.Client.Configurator.AutoMarshalSettingsEditor;
using PlateRecognition.Client.Configurator.CalvaraSettingsEditor;
using PlateRecognition.Client.Visualizing;
using PlateRecognition.Common;

namespace PlateRecognition.Client {

  [Guid("1B718099-7856-4600-BF01-D69398CBF97D")]
  class PluginDefinition : IPlugin {
    public static Guid PlateEventId = new Guid("C9D6D086-C965-4CF8-AEF6-85B3894E3A4A");

    /// <summary>
    /// Returns the same GUID as the Guid attribute on the class.
    /// </summary>
    public Guid Id => new Guid("1B718099-7856-4600-BF01-D69398CBF97D");

    public string Name => Strings.AutoVPRSPlugin.Plugin.Name + ". Client.";

    public string Manufacturer => "Northwind Vision";

    public void Initialize(IPluginHost host) {
      // Logger and AppInfo go into static PlateRecognitionCommon state first, ahead of all the
      // registrations below.
      PlateRecognitionCommon.Logger = host.GetLogManager().GetLogger("AutoVPRS");
      PlateRecognitionCommon.AppInfo = host.GetAppInfo();
      List<Guid> recognitionEnginesIds = PlateRecognitionCommon.RecognitionEnginesIds;

      // The visualizer and the menu item are both tied to the same list of recognition engine ids.
      host.RegisterRTVisualizer(typeof(CarVisualizer), recognitionEnginesIds);
      host.RegisterMenuItem(typeof(CarDatabaseToolPanelButton), recognitionEnginesIds);
      host.RegisterAnalystClient(typeof(AutoMarshalClient));
      host.RegisterAnalystClient(typeof(CalvaraClient));
    }

  }
}
