/*
 * Swaps the static LocalizedResource.Provider for one that serves a German message set from
 * memory. It then checks which culture's text a generator uses and how missing keys are reported.
 * The collection turns off parallel runs because the provider is shared, and finally puts the old
 * provider back.
 */
using System.Globalization;
using Pellaren.EEW.TaggedProperties;
using Xunit;

namespace Pellaren.EEW.Tests.Libraries;

[CollectionDefinition(nameof(LocalizedResourceTests), DisableParallelization = true), Collection(nameof(LocalizedResourceTests))]
public class LocalizedResourceTests {
	[Fact]
	public void AppResourcesComeFirstThenEmbeddedOnes() {
		var old = LocalizedResource.Provider;
		// Only the culture named "de" gets a stream, which is the neutral parent of de-DE. Every
		// other culture gets null.
		LocalizedResource.Provider = c => c.Name == "de" ? new MemoryStream("""{"TsunamiHeightName":{"FullLength":"Tsunamihöhe"}}"""u8.ToArray()) : null;
		try {
			var culture = CultureInfo.GetCultureInfo("de-DE");
			var p = new TsunamiHeightTaggedPropertyGenerator().Generate(new(TagTypeKeys.TsunamiHeight, 1.25), ref culture)!;
			// The key comes from the German stream. The value uses a decimal comma. The culture is
			// set to "de", where the text was found.
			Assert.Equal(("Tsunamihöhe", "1,3 m", "de"), (p.Key, p.Value, culture.Name));
			culture = CultureInfo.GetCultureInfo("ja-JP");
			p = new TsunamiHeightTaggedPropertyGenerator().Generate(new(TagTypeKeys.TsunamiHeight, 1.25), ref culture)!;
			// Nothing is served for ja-JP, so the English text is used and the culture becomes the
			// invariant one.
			Assert.Equal(("Tsunami height", "1.3 m", ""), (p.Key, p.Value, culture.Name));
			var root = new LocalizedResource("", CultureInfo.InvariantCulture).RootMessageStringSet;
			Assert.Null(root.GetStringSet("NoSuchKey"));
			// A missing key gives null from GetStringSet but makes GetStringRequired throw.
			Assert.Throws<KeyNotFoundException>(() => root.GetStringRequired("NoSuchKey"));
		}
		finally { LocalizedResource.Provider = old; }
	}
}
