/*
 * Groups job limits, a ValueBlock, and pointer-sized offset, size, capacity and cursor.
 */
using System;
public struct FrameContext
{
	public JobLimitInfo LimitInfo;
	public ValueBlock Block;
	public UIntPtr Offset;
	public UIntPtr Size;
	public UIntPtr Capacity;
	public UIntPtr Cursor;
}
