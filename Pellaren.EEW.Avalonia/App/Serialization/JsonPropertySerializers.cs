/*
 * Turns single property values into bytes and back, choosing per PropertyDescriptor between
 * System.Text.Json and CompactJsonSerializer. The first call for a descriptor builds a serializer
 * and caches it in a static dictionary. Later calls reuse it, so the choice for a descriptor never
 * changes while the process runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.Json;
using Pellaren.EEW.ComponentModel;

namespace App.Serialization {
	internal static class JsonPropertySerializers {
		static readonly Dictionary<PropertyDescriptor, IPropertySerializer> _serializers = new();

		public static byte[] SerializeProperty(object value, PropertyDescriptor property) => GetSerializer(property).Serialize(value);

		public static object DeserializeProperty(byte[] data, PropertyDescriptor property) => GetSerializer(property).Deserialize(data);

		static IPropertySerializer GetSerializer(PropertyDescriptor property) {
			if (!_serializers.TryGetValue(property, out var serializer))
				_serializers.Add(property, serializer = CreateSerializer(property));
			return serializer;
		}

		static IPropertySerializer CreateSerializer(PropertyDescriptor property) {
			// System.Text.Json is chosen when JsonSerializedPropertyAttribute is on the property,
			// on its component type or an ancestor of that type, or on the assembly that declares
			// the type.
			if (property.Attributes.OfType<JsonSerializedPropertyAttribute>().Any()
				|| property.ComponentType.GetCustomAttributes(typeof(JsonSerializedPropertyAttribute), true).Length != 0
				|| property.ComponentType.Assembly.GetCustomAttributes(typeof(JsonSerializedPropertyAttribute), true).Length != 0)
				return new SystemJsonSerializer(property.PropertyType);
			return new LibraryJsonSerializer(property.PropertyType);
		}

		interface IPropertySerializer {
			byte[] Serialize(object value);
			object Deserialize(byte[] data);
		}

		sealed class SystemJsonSerializer : IPropertySerializer {
			readonly Type _type;
			public SystemJsonSerializer(Type type) {
				_type = type;
			}
			/// <summary>
			/// Both serializers work with the declared property type rather than the runtime type
			/// of value.
			/// </summary>
			public byte[] Serialize(object value) => JsonSerializer.SerializeToUtf8Bytes(value, _type);
			public object Deserialize(byte[] data) => JsonSerializer.Deserialize(data, _type);
		}

		sealed class LibraryJsonSerializer : IPropertySerializer {
			readonly Type _type;
			public LibraryJsonSerializer(Type type) {
				_type = type;
			}
			public byte[] Serialize(object value) => CompactJsonSerializer.Serialize(value, _type, null);
			public object Deserialize(byte[] data) => CompactJsonSerializer.Deserialize(data, _type, null);
		}
	}
}
