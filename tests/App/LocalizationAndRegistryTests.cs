using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using App.Serialization;
using Generators;
using Pellaren.EEW.Core;
using Xunit;

namespace Pellaren.EEW.Tests.App;

/// <summary>
/// Shared with other tests that set the resource provider and UI culture, so they do not run in
/// parallel.
/// </summary>
[Collection("LocalizedResourceTests")]
public class LocalizationAndRegistryTests {
	sealed class Manager : JSONFileLocalizedResourceManager {
		/// <summary>
		/// Only the French file exists; every other resource name yields null.
		/// </summary>
		protected override Stream Open(string type, string name) =>
			name == "Resources.fr.json" ? new MemoryStream("""{"MapTileSource":{"ArcGIS":"Carte ArcGIS"}}"""u8.ToArray()) : null!;
	}

	[Fact]
	public void Display_names_come_from_the_app_resources_and_the_scope_reports_their_culture() {
		var ui = CultureInfo.CurrentUICulture;
		Localization.InitResources(new Manager());
		// fr-FR resolves to the "fr" file, and the scope reports "fr" as the culture it used.
		CultureInfo.CurrentUICulture = new("fr-FR");
		try {
			string Name(string field) => typeof(TileSourceKind).GetField(field)!.GetCustomAttribute<DisplayNameAttribute>()!.DisplayName;
			using var scope = Localization.EnterAssemblyScope(typeof(TileSourceKind).Assembly);
			Assert.Equal("Carte ArcGIS", Name("ArcGis"));
			Assert.Equal("fr", scope.ReadLastReturnedCulture().Name);
			// FanStudio has no French entry. Its name falls back, and the scope then reports
			// InvariantCulture.
			Assert.Equal("FANStudio", Name("FanStudio"));
			Assert.Same(CultureInfo.InvariantCulture, scope.ReadLastReturnedCulture());
		}
		finally {
			// Restore the culture and clear the provider so later tests see neither.
			CultureInfo.CurrentUICulture = ui;
			LocalizedResource.Provider = null;
		}
	}

	sealed class Named(Type type, string name) : IGenerator<string> {
		public Type SourceType => type;
		public string? Generate(object source, object? context, ref CultureInfo culture) => name;
	}

	[Fact]
	public void The_converter_takes_the_latest_generator_of_the_nearest_type() {
		var converter = new TypeGeneratorConverter<string>();
		var culture = CultureInfo.InvariantCulture;
		var forObject = new Named(typeof(object), "object");
		var forList = new Named(typeof(List<int>), "list");
		converter.Register(forObject);
		converter.Register(new Named(typeof(IEnumerable<int>), "enumerable"));
		Assert.Equal("object", converter.Convert(new List<int>(), ref culture));
		converter.Add(forList);
		converter.Register(new Named(typeof(List<int>), "list 2"));
		Assert.Equal("list 2", converter.Convert(new List<int>(), ref culture));
		Assert.True(converter.Unregister(forObject));
		// With object unregistered, an int[] falls to the IEnumerable<int> generator.
		Assert.Equal("enumerable", converter.Convert(new int[0], ref culture));
		// It is already gone, so a second removal reports false.
		Assert.False(converter.Remove(forObject));
	}
}
