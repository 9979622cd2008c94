/*
 * Takes apart and rebuilds the array, pointer and by-ref layers of a Type. Each layer is stored as
 * an IntPair: FirstValue 0 means an array with its rank in SecondValue, 1 means a pointer and 2
 * means a by-ref. The layers are read either from a Type, outermost first, or from the end of a
 * signature string, and ApplyTypeModifiers wraps a Type in them again.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Text;

#pragma warning disable 1591, 0169, 0414, 0219, 0618, 0067, 0108

internal static class TypeSignatures {

	public static Type GetBaseType( Type type ) {
		// Recurses through every array, by-ref and pointer layer, so a by-ref to int[] comes back
		// as int.
		if (type.IsByRef || type.IsArray || type.IsPointer) {
			return GetBaseType(type.GetElementType());
		}
		return type;
	}

	public static Type StripByRefOrPointer( Type type ) {
		// Removes at most one layer and leaves arrays untouched, so int[] stays int[] while a
		// by-ref int becomes int.
		if (type.HasElementType && !type.IsArray) {
			type = type.GetElementType();
		}
		return type;
	}

	public static ModifierStack<IntPair> GetTypeModifiers( Type type ) {
		var b = new ModifierStack<IntPair>();
		for (var c = type; true; c = c.GetElementType()) {
			if (c.IsArray) {
				b.cdy(new IntPair { FirstValue = 0, SecondValue = c.GetArrayRank() });
			} else if (c.IsByRef) {
				b.cdy(new IntPair { FirstValue = 2 });
			} else if (c.IsPointer) {
				b.cdy(new IntPair { FirstValue = 1 });
			} else {
				break;
			}
		}
		return b;
	}

	public static ModifierStack<IntPair> ParseTypeModifiers( string signature ) {
		int l;
		var b = signature;
		var c = new ModifierStack<IntPair>();
		while (true) {
			if (b.EndsWith(ResourceStringLoader.GetString(2050171318), StringComparison.Ordinal)) {
				c.cdy(new IntPair { FirstValue = 2 });
				b = b.Substring(0, b.Length - 1);
			} else if (b.EndsWith(ResourceStringLoader.GetString(2050171326), StringComparison.Ordinal)) {
				c.cdy(new IntPair { FirstValue = 1 });
				b = b.Substring(0, b.Length - 1);
			} else if (b.EndsWith(ResourceStringLoader.GetString(2050171302), StringComparison.Ordinal)) {
				c.cdy(new IntPair { FirstValue = 0, SecondValue = 1 });
				b = b.Substring(0, b.Length - 2);
			} else if (b.EndsWith(ResourceStringLoader.GetString(2050171311), StringComparison.Ordinal)) {
				var e = 1;
				var i = -1;
				// Reads backward from the character before the last one. Each ',' adds one to the
				// rank, which starts at 1, the first '[' ends the scan and marks where the string
				// is cut, and any other character throws.
				for (l = b.Length - 2; l >= 0; --l) {
					switch (b[l]) {
					case ',':
						++e;
						break;
					case '[':
						i = l;
						l = -1;
						break;
					default:
						throw new InvalidOperationException(ResourceStringLoader.GetString(2050171284));
					}
				}
				if (i < 0) {
					throw new InvalidOperationException(ResourceStringLoader.GetString(2050171270));
				}
				b = b.Substring(0, i);
				c.cdy(new IntPair { FirstValue = 0, SecondValue = e });
			} else {
				break;
			}
		}
		return c;
	}

	public static Type ApplyTypeModifiers( Type type, ModifierStack<IntPair> modifiers ) {
		var c = type;
		// The loop ends only when Count reaches 0, so the modifiers passed in are consumed.
		while (modifiers.Count > 0) {
			var d = modifiers.cdx();
			switch (d.FirstValue) {
			case 0:
				// Rank 1 uses MakeArrayType() to get the single-dimensional T[] form, because
				// MakeArrayType(1) would produce the multidimensional rank-one array type instead.
				if (d.SecondValue == 1) {
					c = c.MakeArrayType();
				} else {
					c = c.MakeArrayType(d.SecondValue);
				}
				break;
			case 2:
				c = c.MakeByRefType();
				break;
			case 1:
				c = c.MakePointerType();
				break;
			}
		}
		return c;
	}
}

#pragma warning restore 1591, 0169, 0414, 0219, 0618, 0067, 0108
