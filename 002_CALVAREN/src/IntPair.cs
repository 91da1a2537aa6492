/// <summary>
/// A mutable value type holding two integers, which assignment copies as a whole.
/// </summary>
internal struct IntPair
{
	public int First;
	public int Second;
}
