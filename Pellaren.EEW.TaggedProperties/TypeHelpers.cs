/*
 * Tests whether a value, or a type, is one of the eight built-in integer types.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Pellaren.EEW.TaggedProperties {
	internal static class TypeHelpers {
		public static bool IsInteger([NotNullWhen(true)] object? value) {
			return value != null && IsInteger(value.GetType());
		}
		public static bool IsInteger(Type type) {
			// Enums are excluded because GetTypeCode reports their underlying type; char, bool and
			// decimal give false.
			return !type.IsEnum && (Type.GetTypeCode(type) switch {
				TypeCode.SByte or TypeCode.Byte or TypeCode.Int16 or TypeCode.UInt16 or
				TypeCode.Int32 or TypeCode.UInt32 or TypeCode.Int64 or TypeCode.UInt64 => true,
				_ => false,
			});
		}
	}
}
