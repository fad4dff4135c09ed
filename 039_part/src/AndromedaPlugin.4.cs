/*
 * Plugin entry point that reports a fixed identity and, when the host calls Initialize, registers
 * the Andromeda external action type.
 */
using System;
using Gardalor;


[PluginGUIName("AndromedaPlugin")]
[PluginHasSettings]
public class AndromedaPlugin : IPlugin {
	
	public System.Guid Id {
		get {
			// The Guid is parsed again on each read, but the text is constant, so every read
			// compares equal.
			return new System.Guid("11054817-12A5-4B00-BA53-2D5B17D0A09E");
		}
	}
	
	public string Name {
		get {
			return @"AndromedaPlugin";
		}
	}
	
	public string SdkName {
		get {
			return "LTVGORIZONT SDK";
		}
	}
	
	public void Initialize(IPluginHost host) {
		host.RegisterExternalAction(typeof(Andromeda.AndromedaExternalAction));
	}
}
