/*
 * Null-checked helpers that report whether an array or list has items, or return its first item.
 * Each throws ArgumentNullException on null input instead of treating null as empty. The
 * first-item variants return default(T) for an empty collection.
 */
using System;
using System.Collections.Generic;

namespace CALVAREN.Common
{
    internal static class CollectionHelpers
    {
		internal static bool ArrayHasItems<T>(T[] items)
		{
			bool result;
			if (items == null)
			{
				throw new ArgumentNullException();
			}
			else
			{
				result = items.Length > 0;
			}
			return result;
		}

		internal static T ArrayFirstOrDefault<T>(T[] items)
		{
			T result;
			if (items == null)
			{
				throw new ArgumentNullException();
			}
			else if (items.Length > 0)
			{
				result = items[0];
			}
			else
			{
				// For a reference T this is null, so callers cannot tell an empty collection from
				// one whose first item is null.
				result = default(T);
			}
			return result;
		}

		internal static bool ListHasItems<T>(List<T> items)
		{
			bool result;
			if (items == null)
			{
				throw new ArgumentNullException();
			}
			else
			{
				result = items.Count > 0;
			}
			return result;
		}

		internal static T ListFirstOrDefault<T>(List<T> items)
		{
			T result;
			if (items == null)
			{
				throw new ArgumentNullException();
			}
			else if (items.Count > 0)
			{
				result = items[0];
			}
			else
			{
				result = default(T);
			}
			return result;
		}
    }
}
