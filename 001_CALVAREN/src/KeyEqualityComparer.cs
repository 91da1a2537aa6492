using System;
using System.Collections.Generic;

/// <summary>
/// Comparer that compares items by their key.
/// </summary>
internal sealed class KeyEqualityComparer : IEqualityComparer<KeyedItem>
{
    /// <summary>
    /// Tells whether two <seealso cref="KeyedItem"/> objects are equal.
    /// </summary>
    /// <param name="x">The first item to be compared.</param>
    /// <param name="y">The second item to be compared.</param>
    /// <returns>Result.</returns>
    public bool Equals(KeyedItem x, KeyedItem y)
    {
        // This also covers the case where both items are null.
        if (object.ReferenceEquals(x, y))
        {
            return true;
        }

        if (x == null || y == null)
        {
            return false;
        }

        // Key equality decides the result, so different items with equal keys count as duplicates.
        return x.GetKey().Equals(y.GetKey());
    }

    /// <summary>
    /// Tells the hash code of the object.
    /// </summary>
    /// <param name="field">Item whose key gives the hash code.</param>
    /// <returns>Hash code.</returns>
    public int GetHashCode(KeyedItem field)
    {
        // This throws on a null item, unlike Equals, which accepts nulls.
        return field.GetKey().GetHashCode();
    }
}
