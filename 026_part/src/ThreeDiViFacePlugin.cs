using System;
using System.Runtime.InteropServices;
using Gardalor;

/// <summary>
/// The server half of the 3DiVi face recognition: registers its analyst with the host.
/// </summary>
[Guid("7C1E2B5A-3F4D-4E8B-9A61-2D5C8F0B7E43")]
public class ThreeDiViFacePlugin : IPlugin
{
	public Guid Id
	{
		get { return new Guid("7C1E2B5A-3F4D-4E8B-9A61-2D5C8F0B7E43"); }
	}

	public string Name
	{
		get { return "FaceRecognition.ThreeDiVi.Server"; }
	}

	public string Manufacturer
	{
		get { return "MelneDor"; }
	}

	public void Initialize(IPluginHost host)
	{
		host.RegisterAnalyst(typeof(ThreeDiViFaceRecognitionAnalyst));
	}
}
