/*
 * Compares two types structurally and returns a match score. By-ref, pointer and array types must
 * agree in kind, and arrays in rank, before their element types are compared recursively. Generic
 * types must share a definition and an argument count.
 */
using System;

internal static class TypeMatcher
{
	public static bool TryMatch(Type first, Type second, out int score)
	{
		score = 0;
		// Identical types, including two nulls, match at once with a score of 1.
		if (first == second)
		{
			score = 1;
			return true;
		}
		if ((object)first == null || (object)second == null)
		{
			return false;
		}
		// These wrappers add nothing to the score; the element comparison supplies it all.
		if (first.IsByRef)
		{
			if (!second.IsByRef)
			{
				return false;
			}
			return TryMatch(first.GetElementType(), second.GetElementType(), out score);
		}
		if (second.IsByRef)
		{
			return false;
		}
		if (first.IsPointer)
		{
			if (!second.IsPointer)
			{
				return false;
			}
			return TryMatch(first.GetElementType(), second.GetElementType(), out score);
		}
		if (second.IsPointer)
		{
			return false;
		}
		if (first.IsArray)
		{
			if (!second.IsArray)
			{
				return false;
			}
			if (first.GetArrayRank() != second.GetArrayRank())
			{
				return false;
			}
			return TryMatch(first.GetElementType(), second.GetElementType(), out score);
		}
		if (second.IsArray)
		{
			return false;
		}
		if (first.IsGenericType != second.IsGenericType)
		{
			return false;
		}
		if (first.IsGenericType)
		{
			// A constructed type is reduced to its definition, so List<int> and List<> compare as
			// List<>.
			Type firstDefinition = (first.IsGenericTypeDefinition ? first : first.GetGenericTypeDefinition());
			Type secondDefinition = (second.IsGenericTypeDefinition ? second : second.GetGenericTypeDefinition());
			if (firstDefinition != secondDefinition)
			{
				return false;
			}
			Type[] genericArguments = first.GetGenericArguments();
			Type[] genericArguments2 = second.GetGenericArguments();
			if (genericArguments.Length != genericArguments2.Length)
			{
				return false;
			}
			// An argument that does not match adds nothing but does not fail the match. For
			// example, Dictionary<int,string> against Dictionary<int,object> scores 1 (int) plus 0
			// plus 1 = 2.
			for (int i = 0; i < genericArguments.Length; i++)
			{
				int argumentScore;
				if (TryMatch(genericArguments[i], genericArguments2[i], out argumentScore))
				{
					score += argumentScore;
				}
			}
		}
		else if (first != second)
		{
			return false;
		}
		// This adds one for the current level, on top of any summed argument scores.
		score++;
		return true;
	}
}
