/*
 * Plain value type pairing a timestamp with a weight, an active flag and a token.
 */
using System;

public struct TimestampedValue
{
	public DateTime Timestamp;

	public double Weight;

	public bool IsActive;

	public Guid Token;
}
