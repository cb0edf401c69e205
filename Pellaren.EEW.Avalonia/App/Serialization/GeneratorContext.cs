/*
 * Acts as one shared object that supplies fixed report and text-to-speech generation services and
 * also holds the user's editable settings, saved as JSON. The first read of Instance loads the
 * settings file at the path in Properties.Settings, and SaveToFile writes the current object back
 * to that same path. Members marked JsonIgnore are not written to the file; on each load they are
 * rebuilt from the defaults in code. Serialization goes through the nested source-generated
 * SettingsJsonContext.
 */
using Components;
using Pellaren.EEW;
using Pellaren.EEW.Colors;
using Pellaren.EEW.Extensions;
using Pellaren.EEW.FERegion;
using Pellaren.EEW.Report;
using Pellaren.EEW.TaggedProperties;
using Pellaren.EEW.TTS;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace App.Serialization {
	internal sealed partial class GeneratorContext : IReportGeneratorContext, ITTSMessageGeneratorContext, IAppSettingsContract {
		/// <summary>
		/// Null until Instance is first read; later reads reuse the loaded object rather than
		/// reading the file again.
		/// </summary>
		private static GeneratorContext? _Instance;
		public static GeneratorContext Instance {
			get => _Instance ??= LoadFromFile();
		}

		public IReadOnlyCollection<ExtensionInfo> Extensions { get; set; } = [];
		/// <summary>
		/// Not JsonIgnore, so it is saved; each key maps to a HashSet, so equal BuildRequest values
		/// under one key are kept only once.
		/// </summary>
		public Dictionary<string, HashSet<BuildRequest>> ExtensionsConfig { get; set; } = [];

		[JsonIgnore]
		public ISeverityScheme SeverityScheme { get; } = ISeverityScheme.China.Instance;

		[JsonIgnore]
		public ISeverityColorMapping SeverityColorMapping { get; } = ISeverityColorMapping.WolfxCWA.Instance;

		[JsonIgnore]
		public IColorScheme ColorScheme { get; } = new SeverityBasedColorScheme(ISeverityScheme.China.Instance, ISeverityColorMapping.WolfxCWA.Instance);

		[JsonIgnore]
		public ISubColorScheme SubColorScheme { get; } = new WrappedColorScheme(new SeverityBasedColorScheme(ISeverityScheme.China.Instance, new ISeverityColorMapping.WolfxCWA(-1)));

		[JsonIgnore]
		public ISubColorScheme SecondarySubColorScheme { get; } = new ISubColorScheme.Default(System.Drawing.Color.White, System.Drawing.Color.Black, System.Drawing.Color.FromArgb(192, 255, 255, 255));

		[JsonIgnore]
		public INetworkProxyConfiguration ProxyConfiguration { get; } = new NetworkProxyConfiguration();

		[JsonIgnore]
		public TaggedPropertySet TaggedPropertyCollection { get; } = new([
			new DescriptionPropertyGenerator(),
			new HypocenterDepthTaggedPropertyGenerator {
				Length = TaggedPropertyLength.Short,
			},
			new IntensityCSISTaggedPropertyGenerator {
				Length = TaggedPropertyLength.Short,
			},
			new IntensityCWASISTaggedPropertyGenerator {
				Length = TaggedPropertyLength.Short,
			},
			new IntensityJMATaggedPropertyGenerator {
				Length = TaggedPropertyLength.Short,
			},
			new IntensityJMALPGMTaggedPropertyGenerator {
				Length = TaggedPropertyLength.Short,
			},
			new IntensityMMITaggedPropertyGenerator {
				Length = TaggedPropertyLength.Short,
			},
			new MagnitudeTaggedPropertyGenerator {
				Length = TaggedPropertyLength.Short,
			},
			new PolarityTaggedPropertyGenerator {
				Length = TaggedPropertyLength.Short,
			},
			new ReportTaggedPropertyGenerator {
				Length = TaggedPropertyLength.Short,
			},
			new SeismicWavePeriodTaggedPropertyGenerator {
				Length = TaggedPropertyLength.Short,
			},
			new SvaTaggedPropertyGenerator {
				Length = TaggedPropertyLength.Short,
			},
			new TideTaggedPropertyGenerator {
				Length = TaggedPropertyLength.Short,
			},
			new TimeTaggedPropertyGenerator {
				Length = TaggedPropertyLength.Short,
			},
			new TsunamiArrivalTaggedPropertyGenerator {
				Length = TaggedPropertyLength.Short,
			},
			new TsunamiHeightTaggedPropertyGenerator {
				Length = TaggedPropertyLength.Short,
			},
		]);

		[JsonIgnore]
		public TimeSpan TimeLimit => TimeSpan.MaxValue;

		/// <summary>
		/// Starting depth passed by ref to the namer host, which may change it.
		/// </summary>
		private const int DefaultDepthLevel = 3;

		/// <summary>
		/// The host is filled by a collection initializer with a single FERegionLongNamer.
		/// </summary>
		private readonly LocationNamerHost _locNamer = new() { new FERegionLongNamer() };
		/// <summary>
		/// Both overloads start from depth 3. This one hands back whatever depth the host leaves,
		/// and the next one drops it.
		/// </summary>
		public bool NameLocation(double lat, double lng, CultureInfo culture, [NotNullWhen(false)] ref CultureInfo? actualCulture, [MaybeNullWhen(false)] out string name, out int depth) {
			depth = DefaultDepthLevel;
			return _locNamer.NameLocation(lat, lng, culture, ref actualCulture, out name, ref depth);
		}
		public bool NameLocation(double lat, double lng, CultureInfo culture, [NotNullWhen(false)] ref CultureInfo? actualCulture, [MaybeNullWhen(false)] out string name) {
			int depth = DefaultDepthLevel;
			return _locNamer.NameLocation(lat, lng, culture, ref actualCulture, out name, ref depth);
		}

		public bool IsHillshadeLayerEnabled { get; set; } = true;
		/// <summary>
		/// 0x40 is 64 out of 255, about 25% opacity.
		/// </summary>
		public byte HillshadeLayerOpacity { get; set; } = 0x40;

		public TileSourceKind MapTileSource { get; set; }

		public bool IsDeveloperOptionsVisible { get; set; } = false;
		/// <summary>
		/// Starts as null even though the type is non-nullable; it only gets a value from the
		/// settings file or from a caller.
		/// </summary>
		public IList<string> HotReloadExtensionPaths { get; set; } = null!;

		/// <summary>
		/// Returns a default instance when the file is missing or holds a JSON null. Invalid JSON
		/// makes Deserialize throw a JsonException.
		/// </summary>
		private static GeneratorContext LoadFromFile() {
			string filePath = Properties.Settings.Default.SettingsPath;
			if (File.Exists(filePath)) {
				using var stream = File.OpenRead(filePath);
				return JsonSerializer.Deserialize(stream, SettingsJsonContext.Default.GeneratorContext) ?? new();
			}
			else return new();
		}
		public void SaveToFile() {
			// FileMode.Create truncates an existing file, so the saved settings fully replace the
			// old ones.
			using var stream = new FileStream(Properties.Settings.Default.SettingsPath, FileMode.Create, FileAccess.Write);
			JsonSerializer.Serialize(stream, this, SettingsJsonContext.Default.GeneratorContext);
		}

		[JsonSerializable(typeof(GeneratorContext))]
		[JsonSerializable(typeof(ExtensionInfo))]
		private sealed partial class SettingsJsonContext : JsonSerializerContext { }
	}
}
