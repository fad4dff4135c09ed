using System;

/// <summary>
/// Turns the engine's face indexes into bytes and compares stored ones.
/// </summary>
internal interface IFaceMatcher : IIndexSerializer
{
	byte[] Save(IntPtr index);
}
