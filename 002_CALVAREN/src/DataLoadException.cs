/// <summary>
/// Marks the exceptions of a load that are reported as they are, with their own text.
/// </summary>
internal interface DataLoadException
{
}
