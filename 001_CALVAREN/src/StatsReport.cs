/// <summary>
/// Reads three counts from a CounterSource and joins them into one text, the first in default form
/// and the other two through a shared format string.
/// </summary>
public sealed class StatsReport
{
    private CounterSource counterSource;

    public StatsReport(CounterSource source)
    {
        counterSource = source;
    }

    public int GetFirstCount()
    {
        return GetCountValue(counterSource.asjb());
    }

    public int GetSecondCount()
    {
        return GetCountValue(counterSource.asjc());
    }

    public int GetThirdCount()
    {
        return GetCountValue(counterSource.asjd());
    }

    private int GetCountValue(CountValue count)
    {
        // A missing count reads as 0 rather than failing.
        if (count != null)
        {
            return count.psh().IntValue;
        }
        return 0;
    }

    public override string ToString()
    {
        object[] parts = new object[4];
        parts[0] = GetFirstCount();
        // A separator sits only between the first and second counts; the second and third
        // formatted texts are joined directly.
        parts[1] = ResourceStrings.hjs(-994883517);
        parts[2] = GetSecondCount().ToString(ResourceStrings.hjs(-994621111));
        parts[3] = GetThirdCount().ToString(ResourceStrings.hjs(-994621111));
        return string.Concat(parts);
    }
}
