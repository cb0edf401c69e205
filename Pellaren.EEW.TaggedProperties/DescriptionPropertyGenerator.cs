/*
 * Turns a description tag into a property whose text is the localized string for the culture, and
 * returns null for any value that is not an ILocalizable<string>. The culture is passed by ref, so
 * the property records whatever culture the lookup leaves in it.
 */
using System.Collections.Generic;
using System.Globalization;

namespace Pellaren.EEW.TaggedProperties;

/// <summary>
/// A generator of the description property.
/// </summary>
public class DescriptionPropertyGenerator : ITaggedPropertyGenerator {

	/// <inheritdoc/>
	public TagTypeKey TypeKey => TagTypeKeys.Description;

	/// <inheritdoc/>
	public TaggedProperty Generate(KeyValuePair<TagTypeKey, object> e, ref CultureInfo culture) {
		if (e.Value is not ILocalizable<string> obj) return null;
		return new TaggedProperty(e, null, obj.GetLocalizedValue(ref culture), culture, true);
	}
}
