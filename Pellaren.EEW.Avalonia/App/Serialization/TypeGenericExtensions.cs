/*
 * Finds genericType as type itself or as one of its interfaces and returns that constructed type,
 * or null if neither matches; base classes are not searched. For List<int> and IEnumerable<> it
 * returns IEnumerable<int>.
 */
using System;

namespace App.Serialization {
	internal static class TypeGenericExtensions {
		public static Type ImplementsGenericType(this Type type, Type genericType) {
			if (genericType == null) return null;
			Type definition = type;
			if (definition.IsGenericType) definition = definition.GetGenericTypeDefinition();
			if (definition == genericType) return type;
			foreach (Type i in type.GetInterfaces()) {
				if (i.IsGenericType && i.GetGenericTypeDefinition() == genericType) return i;
			}
			return null;
		}
	}
}
