/*
 * Decides whether two types match structurally, treating any two constructions of the same generic
 * type as equal.
 */
using System;

internal static class TypeComparer
{
	public static bool AreEquivalent(Type left, Type right)
	{
		// Identical references, including two nulls, match; a single null does not.
		if ((object)left == (object)right)
		{
			return true;
		}
		if ((object)left == null || (object)right == null)
		{
			return false;
		}

		// By-ref, pointer and array types match only their own kind, and arrays must share rank,
		// before recursing into element types; int[] and int[,] differ.
		if (left.IsByRef || right.IsByRef)
		{
			return left.IsByRef && right.IsByRef
				&& AreEquivalent(left.GetElementType(), right.GetElementType());
		}

		if (left.IsPointer || right.IsPointer)
		{
			return left.IsPointer && right.IsPointer
				&& AreEquivalent(left.GetElementType(), right.GetElementType());
		}

		if (left.IsArray || right.IsArray)
		{
			return left.IsArray && right.IsArray
				&& left.GetArrayRank() == right.GetArrayRank()
				&& AreEquivalent(left.GetElementType(), right.GetElementType());
		}

		// Constructed generics reduce to their definition, so List<int> and List<string> are
		// equivalent; non-generic types must be identical.
		Type leftDefinition = left.IsGenericType && !left.IsGenericTypeDefinition ? left.GetGenericTypeDefinition() : left;
		Type rightDefinition = right.IsGenericType && !right.IsGenericTypeDefinition ? right.GetGenericTypeDefinition() : right;
		return (object)leftDefinition == (object)rightDefinition;
	}
}
