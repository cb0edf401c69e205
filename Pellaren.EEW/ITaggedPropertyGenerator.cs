using System.Globalization;

namespace Pellaren.EEW;

/// <summary>
/// Turns a tag into a localized property.
/// </summary>
public interface ITaggedPropertyGenerator {
	TagTypeKey TypeKey { get; }

	/// <summary>
	/// Returns null when the tag yields no property; <paramref name="culture"/> becomes the culture used.
	/// </summary>
	TaggedProperty? Generate(KeyValuePair<TagTypeKey, object?> e, ref CultureInfo culture);
}
