using System;
using Gardalor;

/// <summary>
/// Associates a key and an index with one tracked object.
/// </summary>
public struct TrackedEntry
{
	public int Key;
	public int Index;
	public TrackedObject Item;
}
