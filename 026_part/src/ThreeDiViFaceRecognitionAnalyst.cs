using System.Runtime.InteropServices;
using Gardalor;

/// <summary>
/// The face recognition analyst over the 3DiVi engine. The engine's folder is the registry value
/// ThreeDiViPath of the face key (else the default folder).
/// </summary>
[Guid("90CCBB3C-1394-4C55-AF89-C160679F05D0")]
[PluginGUILocalizedName("FaceRecognitionPlugin.ModuleName")]
[PluginHasSettings]
public sealed class ThreeDiViFaceRecognitionAnalyst : FaceRecognitionAnalyst
{
	protected override string GetRegistryValueName()
	{
		return "ThreeDiViPath";
	}

	protected override IFaceEngine CreateFaceSdk()
	{
		return new ThreeDiViFaceEngine();
	}
}
