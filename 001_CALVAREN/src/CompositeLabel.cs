/*
 * Renders three string parts as text: a single looked-up string for one special case, otherwise a
 * delimited form ending in '}'.
 */
using System.Text;

public sealed class CompositeLabel
{
    public string Primary;

    public string Secondary;

    public string Tertiary;

    internal CompositeLabel(string primary, string secondary, string tertiary)
    {
        Primary = primary;
        Secondary = secondary;
        Tertiary = tertiary;
    }

    internal CompositeLabel(string primary)
    {
        Primary = primary;
        Secondary = null;
        Tertiary = null;
    }

    public override string ToString()
    {
        // The short form needs both extra parts null, as the one-argument constructor leaves them,
        // and Primary equal to that same string.
        if ((Secondary == null)
            && (Tertiary == null)
            && (Primary != null)
            && Primary.Equals(ResourceStrings.hjs(-994877905)))
        {
            return ResourceStrings.hjs(-994877905);
        }

        var builder = new StringBuilder(ResourceStrings.hjs(-994877663));
        // Parts go Primary, Tertiary, Secondary, not the constructor's order; a null part appends
        // nothing.
        builder.Append(Primary);
        builder.Append(ResourceStrings.hjs(-994598172));
        builder.Append(Tertiary);
        builder.Append(ResourceStrings.hjs(-994598172));
        builder.Append(Secondary);
        builder.Append('}');

        return builder.ToString();
    }
}
