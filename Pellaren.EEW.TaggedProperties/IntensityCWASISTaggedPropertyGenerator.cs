/*
 * Formats CWA-SIS intensity tags given as strings: a digit, optionally followed by '+' or '-'. The
 * digit is shifted into a localized character range taken from the CharacterOffset resource. It is
 * then wrapped in the Upper or Lower format for its suffix, or in a default affix when it has
 * none. Every resource is the entry chosen for the property's Length.
 */
using Pellaren.Common.Compat;
using System.Collections.Generic;
using System.Globalization;

namespace Pellaren.EEW.TaggedProperties;

/// <summary>
/// A generator of the CWA-SIS intensity property.
/// </summary>
public class IntensityCWASISTaggedPropertyGenerator : TaggedPropertyGenerator {

	/// <inheritdoc/>
	protected override IMessageStringSet GetNameStringSet(KeyValuePair<TagTypeKey, object> tag, IMessageStringSet res) {
		ThrowHelper.ThrowIfNull(res, nameof(res));

		// Only the Literal style asks for the literal name. Other styles use the general CWA name,
		// and so does the Literal style when the literal entry is absent.
		if (NameStyle != PropertyNameStyle.Literal) return res.GetStringSetRequired(nameof(TaggedPropertiesResources.IntensityCWAName));
		return res.GetStringSet(nameof(TaggedPropertiesResources.IntensityCWANameLiteral)) ?? res.GetStringSetRequired(nameof(TaggedPropertiesResources.IntensityCWAName));
	}

	/// <inheritdoc/>
	public override TagTypeKey TypeKey => TagTypeKeys.IntensityCWASIS;

	/// <summary>
	/// The name style.
	/// </summary>
	public PropertyNameStyle NameStyle { get; set; }

	/// <inheritdoc/>
	protected override TaggedProperty GenerateCore(KeyValuePair<TagTypeKey, object> e, string name, IMessageStringSet res, CultureInfo culture) {
		if (e.Value is not string sv) return null;
		var resSub = res.GetStringSetRequired(nameof(TaggedPropertiesResources.IntensitySubdivided)).GetStringSetRequiredOfLength(Length);
		var offset = resSub.GetStringRequired(nameof(TaggedPropertiesResources.CharacterOffset))[0];
		// sv[0] - '0' is the digit's value, so "5" gives the character five code points after the
		// offset character.
		string num = ((char)(sv[0] - '0' + offset)).ToString(culture);
		// A second character other than '+' or '-' leaves the shifted digit bare. Only a
		// one-character value receives the default affix.
		if (sv.Length > 1) switch (sv[1]) { // Precision
			case '+':
				num = string.Format(culture, resSub.GetStringRequired(nameof(TaggedPropertiesResources.Upper)), num);
				break;
			case '-':
				num = string.Format(culture, resSub.GetStringRequired(nameof(TaggedPropertiesResources.Lower)), num);
				break;
		}
		else {
			num = string.Format(culture, res.GetStringSetRequired(nameof(TaggedPropertiesResources.IntensityCWADefaultAffix)).GetStringRequiredOfLength(Length), num);
		}
		return new TaggedProperty(e, name, num, culture, false);
	}
}
