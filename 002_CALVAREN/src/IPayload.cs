/// <summary>
/// A contract for a versioned byte payload that carries a numeric timestamp.
/// </summary>
internal interface IPayload
{
	int GetVersion();

	byte[] GetData();

	long GetTimestamp();
}
