/// <summary>
/// An abstract source that produces bytes one at a time through NextByte.
/// </summary>
internal abstract class ByteSource
{
	public abstract byte NextByte();
}
