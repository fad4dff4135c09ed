using System;

/// <summary>
/// A face finder (the engine's capturer) set up by one configuration file.
/// </summary>
internal interface IFaceIndex : IDisposable
{
	IntPtr Capturer { get; }
}
