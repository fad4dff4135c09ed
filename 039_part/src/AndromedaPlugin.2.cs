/*
 * Plugin entry point: Initialize registers the AndromedaExternalAction type with the host.
 */
using System;
using Gardalor;
using Andromeda;

[PluginGUIName("AndromedaPlugin")]
[PluginHasSettings]
public class AndromedaPlugin : IPlugin
{
    /// <summary>
    /// Parsed from a constant on every read, so the Id stays the same.
    /// </summary>
    public Guid Id => new Guid("11054817-12A5-4B00-BA53-2D5B17D0A09E");

    public string Name => "AndromedaPlugin";

    public string SdkName => "LTVGORIZONT SDK";

    public void Initialize(IPluginHost host)
    {
        host.RegisterExternalAction(typeof(AndromedaExternalAction));
    }
}
