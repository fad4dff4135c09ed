/*
 * Plugin entry point whose only host interaction is registering the Andromeda external action
 * during initialization.
 */
using System;
using Gardalor;

[PluginGUINameAttribute("AndromedaPlugin")]
[PluginHasSettingsAttribute]
public class AndromedaPlugin : IPlugin {
    /// <summary>
    /// Parsed from a fixed literal on each access, so every read yields an equal Guid.
    /// </summary>
    public Guid Id => new Guid(@"11054817-12A5-4B00-BA53-2D5B17D0A09E");
    public string Name => "AndromedaPlugin";

    public string SdkName => "LTVGORIZONT SDK";

    public void Initialize(IPluginHost host) {
        host.RegisterExternalAction(typeof(Andromeda.AndromedaExternalAction));
    }
}
