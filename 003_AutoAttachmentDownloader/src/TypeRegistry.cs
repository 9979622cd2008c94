/*
 * Shared type handles used by the value factory, with a helper to recognise Nullable
 * constructions.
 */
using System;

internal static class TypeRegistry
{
	public static readonly Type ObjectType;

	public static readonly Type NullableDefinition;

	public static readonly Type UninitializableType;

	public static readonly Type EnumStorageType;

	public static bool IsNullable(Type type)
	{
		// Compares the generic definition with NullableDefinition by reference identity.
		return type.IsGenericType && (object)type.GetGenericTypeDefinition() == (object)NullableDefinition;
	}
}
