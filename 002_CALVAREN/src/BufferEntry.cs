/*
 * A plain record describing a slice of a byte array, with its creation time.
 */
using System;

internal sealed class BufferEntry
{
	public byte[] Data;

	public int Offset;

	public int Length;

	public DateTime Created;
}
