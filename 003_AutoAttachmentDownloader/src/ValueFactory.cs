/*
 * Wraps an arbitrary value in a TypedObjectBase node chosen from its declared or runtime type.
 * Existing nodes pass through unchanged; otherwise the first matching branch in a fixed chain of
 * type checks picks the node class. Enum and other value-type branches return their node at once,
 * while every other branch falls through to store the value at the end.
 */
using System;
using System.Runtime.Serialization;

internal static class ValueFactory
{
	private static bool IsOrDerives<T>(Type type)
	{
		Type target = typeof(T);
		// Sealed primitives match only exactly, while every array type such as int[] matches Array
		// because array types derive from it.
		return (object)type == (object)target || type.IsSubclassOf(target);
	}

	public static TypedObjectBase CreateNode(object value, Type type)
	{
		TypedObjectBase node = value as TypedObjectBase;
		if (node != null)
		{
			return node;
		}

		// With no declared type, null becomes an empty ObjectValue and any other value uses its
		// runtime type.
		if ((object)type == null)
		{
			if (value == null)
			{
				return new ObjectValue();
			}
			type = value.GetType();
		}

		type = TypeSignatures.StripByRefOrPointer(type);

		if ((object)type == (object)TypeRegistry.ObjectType)
		{
			node = new ObjectValue();
			// Records the runtime type when an object-typed slot holds something more specific,
			// such as a boxed int.
			if (value != null && (object)value.GetType() != (object)TypeRegistry.ObjectType)
			{
				node.SetValueType(value.GetType());
			}
		}
		else if (IsOrDerives<Array>(type))
		{
			node = new ArrayNode();
		}
		else if (IsOrDerives<string>(type))
		{
			node = new StringNode();
		}
		else if (IsOrDerives<IntPtr>(type))
		{
			node = new IntPtrNode();
		}
		else if (IsOrDerives<UIntPtr>(type))
		{
			node = new UIntPtrNode();
		}
		else if (IsOrDerives<ulong>(type))
		{
			node = new DateTimeVariant();
		}
		else if (IsOrDerives<uint>(type))
		{
			node = new UIntValue();
		}
		else if (IsOrDerives<ushort>(type))
		{
			node = new UShortVariant();
		}
		else if (IsOrDerives<long>(type))
		{
			node = new LongValue();
		}
		else if (IsOrDerives<int>(type))
		{
			node = new DoubleValue();
		}
		else if (IsOrDerives<short>(type))
		{
			node = new BooleanValue();
		}
		else if (IsOrDerives<byte>(type))
		{
			node = new ByteValue();
		}
		else if (IsOrDerives<sbyte>(type))
		{
			node = new DoubleVariant();
		}
		else if (IsOrDerives<double>(type))
		{
			node = new DoubleValue2();
		}
		else if (IsOrDerives<float>(type))
		{
			node = new SingleVariant();
		}
		else if (IsOrDerives<bool>(type))
		{
			node = new BoolNode();
		}
		else if (IsOrDerives<char>(type))
		{
			node = new CharValue();
		}
		else if (TypeRegistry.IsNullable(type))
		{
			ObjectValue nullableNode = new ObjectValue();
			nullableNode.SetValueType(type);
			node = nullableNode;
		}
		else if (IsOrDerives<Enum>(type))
		{
			Enum enumValue;
			if (value == null)
			{
				enumValue = (Enum)Activator.CreateInstance(type);
			}
			else if ((object)type == (object)TypeRegistry.EnumStorageType && value is Enum)
			{
				enumValue = (Enum)value;
			}
			else
			{
				enumValue = (Enum)Enum.ToObject(type, value);
			}
			return new EnumNode(enumValue);
		}
		else if (IsOrDerives<ValueType>(type))
		{
			if (value == null)
			{
				// Null struct values become a default instance; UninitializableType is created
				// without running any constructor.
				object instance = (object)type == (object)TypeRegistry.UninitializableType
					? FormatterServices.GetSafeUninitializedObject(TypeRegistry.UninitializableType)
					: Activator.CreateInstance(type);
				return new ObjectValue2(instance);
			}

			// A mismatched value, such as a long 5 for an int slot, is converted with
			// Convert.ChangeType; if conversion throws, the original value is kept.
			if ((object)value.GetType() != (object)type)
			{
				try
				{
					value = Convert.ChangeType(value, type);
				}
				catch
				{
				}
			}
			return new ObjectValue2(value);
		}
		else
		{
			node = new ObjectValue();
		}

		// A null value leaves the new node in its default state.
		if (value != null)
		{
			node.SetValue(value);
		}
		return node;
	}
}
