using System.Collections;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Net;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace App.Serialization {
	/// <summary>The settings the app saves (<see cref="GeneratorContext"/>).</summary>
	internal interface IAppSettingsContract { }

	/// <summary>Resource keys.</summary>
	internal static class Strings {
		public const string Collector_Feature = nameof(Collector_Feature);
		public const string Collector_Report = nameof(Collector_Report);
	}

	/// <summary>Serializes builder and component settings as small JSON: fields included, nulls left out.</summary>
	internal static class CompactJsonSerializer {
		static readonly JsonSerializerOptions s_options = new() {
			IncludeFields = true,
			DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
		};

		public static byte[] Serialize(object value, Type type, JsonSerializerOptions? options) => JsonSerializer.SerializeToUtf8Bytes(value, type, options ?? s_options);

		public static object? Deserialize(byte[] data, Type type, JsonSerializerOptions? options) => JsonSerializer.Deserialize(data, type, options ?? s_options);
	}

	public interface ILocationNamer {
		/// <param name="depth">How detailed a name is wanted; the namer may lower it to what it gave.</param>
		bool NameLocation(double lat, double lng, CultureInfo culture, [NotNullWhen(false)] ref CultureInfo? actualCulture, [MaybeNullWhen(false)] out string name, ref int depth);
	}

	/// <summary>Asks its namers in order; the first that names the place wins.</summary>
	internal sealed class LocationNamerHost : IEnumerable<ILocationNamer> {
		readonly List<ILocationNamer> _namers = [];

		public void Add(ILocationNamer namer) => _namers.Add(namer);

		public bool NameLocation(double lat, double lng, CultureInfo culture, [NotNullWhen(false)] ref CultureInfo? actualCulture, [MaybeNullWhen(false)] out string name, ref int depth) {
			foreach (var namer in _namers) {
				int d = depth;
				if (namer.NameLocation(lat, lng, culture, ref actualCulture, out name, ref d)) {
					depth = d;
					return true;
				}
			}
			name = null;
			return false;
		}

		public IEnumerator<ILocationNamer> GetEnumerator() => _namers.GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}

	internal interface INetworkProxyConfiguration {
		IWebProxy? Proxy { get; }
	}

	/// <summary>The system's proxy settings.</summary>
	internal sealed class NetworkProxyConfiguration : INetworkProxyConfiguration {
		public IWebProxy? Proxy => HttpClient.DefaultProxy;
	}
}

namespace App.Serialization.Properties {
	internal sealed class Settings {
		public static Settings Default { get; } = new();
		/// <summary>The settings file; set at start, before the settings are first read.</summary>
		public string SettingsPath { get; set; } = "Settings.json";
	}
}

namespace Components.Specialized {
	internal static class TRACE_STRINGS {
		/// <summary>{0} = property name, {1} = type.</summary>
		public const string PreviewRegion_NoProperty = "Saved property '{0}' does not exist on {1}; it is skipped.";
	}
}

namespace Pellaren.EEW.FERegion {
	/// <summary>
	/// Names places by their Flinn-Engdahl region (long names). The region tables are not part of the
	/// program, so it names nothing and the next namer is asked.
	/// </summary>
	internal sealed class FERegionLongNamer : global::App.Serialization.ILocationNamer {
		public bool NameLocation(double lat, double lng, CultureInfo culture, [NotNullWhen(false)] ref CultureInfo? actualCulture, [MaybeNullWhen(false)] out string name, ref int depth) {
			name = null;
			return false;
		}
	}
}
