/*
 * Null-guarded helpers for arrays and lists: each throws ArgumentNullException on a null argument,
 * then reports emptiness or returns the first element.
 */
using System;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
internal static class CollectionHelper
{
	internal static bool HasItems<T>(T[] items)
	{
		if (items == null)
		{
			throw new ArgumentNullException();
		}
		return items.Length != 0;
	}

	internal static T FirstOrDefault<T>(T[] items)
	{
		if (items == null)
		{
			throw new ArgumentNullException();
		}
		if (items.Length != 0)
		{
			return items[0];
		}
		// An empty array yields default(T), such as 0 for int, which cannot be told apart from a
		// stored default.
		return default(T);
	}

	internal static bool HasItems<T>(System.Collections.Generic.List<T> items)
	{
		if (items == null)
		{
			throw new ArgumentNullException();
		}
		return items.Count != 0;
	}

	internal static T FirstOrDefault<T>(System.Collections.Generic.List<T> items)
	{
		if (items == null)
		{
			throw new ArgumentNullException();
		}
		if (items.Count > 0)
		{
			return items[0];
		}
		return default(T);
	}
}
