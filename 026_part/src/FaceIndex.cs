using System;
using FaceRecognition;

/// <summary>
/// The engine's face finder made from a configuration file of the engine's configuration folder.
/// </summary>
internal class FaceIndex : IFaceIndex
{
	public FaceIndex(string configFile)
	{
		uint code = ThreeDiViNative.CreateCapturer(configFile, out IntPtr capturer);
		if (code != 0)
		{
			throw new FaceException(string.Format("The face finder was not made from {0} (error {1}): {2}.", configFile, code, ThreeDiViService.Describe(code)));
		}

		Capturer = capturer;
	}

	public IntPtr Capturer { get; private set; }

	public void Dispose()
	{
		if (Capturer != IntPtr.Zero)
		{
			ThreeDiViNative.RemoveCapturer(Capturer);
			Capturer = IntPtr.Zero;
		}
	}
}
