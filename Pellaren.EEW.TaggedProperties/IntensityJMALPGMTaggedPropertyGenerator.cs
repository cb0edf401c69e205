/*
 * Formats JMA long-period ground motion intensity tags. Any IConvertible value is written in
 * invariant-culture form, so its digits do not change with the display culture. Other values yield
 * null.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Pellaren.EEW.TaggedProperties;

/// <summary>
/// A generator of the JMA intensity measured by LPGM property.
/// </summary>
public class IntensityJMALPGMTaggedPropertyGenerator : TaggedPropertyGenerator {

	/// <inheritdoc/>
	protected override IMessageStringSet GetNameStringSet(KeyValuePair<TagTypeKey, object> tag, IMessageStringSet res) {
		return res.GetStringSetRequired(nameof(TaggedPropertiesResources.IntensityJMALPGMName));
	}

	/// <inheritdoc/>
	public override TagTypeKey TypeKey => TagTypeKeys.IntensityJMALPGM;

	/// <inheritdoc/>
	protected override TaggedProperty GenerateCore(KeyValuePair<TagTypeKey, object> e, string name, IMessageStringSet res, CultureInfo culture) {
		if (e.Value is not IConvertible v) return null;
		// The display culture is still recorded on the property, even though the text was
		// formatted invariantly.
		return new TaggedProperty(e, name, v.ToString(CultureInfo.InvariantCulture), culture, false);
	}
}
