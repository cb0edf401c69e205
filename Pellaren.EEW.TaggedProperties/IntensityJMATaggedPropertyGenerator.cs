/*
 * Formats JMA seismic intensity tags. A string value is taken as a category such as "5-" and
 * rendered directly. Any other value goes through the base quantity extraction. It is then shown
 * according to Style: as its category, as its decimal, or as the category with the decimal in
 * parentheses. A category is rendered by shifting its digit into a localized character range and
 * applying the Upper or Lower format for '+' or '-'.
 */
using Pellaren.EEW.Measure;
using Pellaren.Measure;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Pellaren.EEW.TaggedProperties;

/// <summary>
/// A generator of the JMA intensity property.
/// </summary>
public class IntensityJMATaggedPropertyGenerator : QuantityTaggedPropertyGenerator {

	/// <inheritdoc/>
	public IntensityJMATaggedPropertyGenerator() : base(NamedUnits.Dimensionless, new RoundingDigits(1, RoundingDigitsMode.Fractional)) { }

	/// <inheritdoc/>
	public override TagTypeKey TypeKey => TagTypeKeys.IntensityJMA;

	/// <inheritdoc/>
	protected override Unit CanonicalUnit => Units.Dimensionless;

	/// <inheritdoc/>
	protected override QuantityModel QuantityModel => QuantityModels.LinearInfinity;

	/// <inheritdoc/>
	protected override IMessageStringSet GetNameStringSet(KeyValuePair<TagTypeKey, object> tag, IMessageStringSet res) {
		if (res == null) throw new ArgumentNullException(nameof(res));

		// Only the Literal style asks for the literal name. Other styles use the general JMA name,
		// and so does the Literal style when the literal entry is absent.
		if (NameStyle != PropertyNameStyle.Literal) return res.GetStringSetRequired(nameof(TaggedPropertiesResources.IntensityJMAName));
		return res.GetStringSet(nameof(TaggedPropertiesResources.IntensityJMANameLiteral)) ?? res.GetStringSetRequired(nameof(TaggedPropertiesResources.IntensityJMAName));
	}

	/// <summary>
	/// The display style.
	/// </summary>
	public IntensityDisplayStyle Style { get; set; }

	/// <summary>
	/// The name style.
	/// </summary>
	public PropertyNameStyle NameStyle { get; set; }

	/// <inheritdoc/>
	protected override TaggedProperty GenerateCore(KeyValuePair<TagTypeKey, object> e, string name, IMessageStringSet res, CultureInfo culture) {
		// The subdivided set is resolved before the value is inspected, so the string path and the
		// numeric path share the same length-specific resources.
		var resSub = res.GetStringSetRequired(nameof(TaggedPropertiesResources.IntensitySubdivided)).GetStringSetRequiredOfLength(Length);
		if (e.Value is string sv) return GenerateFromEnumCore(e, name, resSub, culture, sv);
		var instrumental = GenerateWrappedValueString(e, res, culture, out var valueUnc, out _);
		// A value from which no quantity can be extracted yields null, and valueUnc is read only
		// after this check.
		if (instrumental == null) return null;
		var value = valueUnc.Value;

		TaggedProperty result;
		switch (Style) {
			case IntensityDisplayStyle.CategoryOnly:
				// The category is taken from the unrounded value. For a plain quantity 4.46, the
				// decimal displays as "4.5" with one fractional digit, but the category is "4".
				result = new TaggedProperty(e, name, FormatEnum(resSub, culture, InstrumentalToEnum(value)), culture, false);
				break;
			case IntensityDisplayStyle.DecimalOnly:
				result = new TaggedProperty(e, name, instrumental, culture, false);
				break;
			default:
				// Every style other than CategoryOnly and DecimalOnly shows the category, with the
				// decimal wrapped in the Parentheses format as the condition.
				result = new TaggedProperty(e, name, FormatEnum(resSub, culture, InstrumentalToEnum(value)), culture, false) {
					Condition = string.Format(culture, res.GetStringRequired(nameof(TaggedPropertiesResources.Parentheses)), instrumental)
				};
				break;
		}
		return result;
	}

	static TaggedProperty GenerateFromEnumCore(KeyValuePair<TagTypeKey, object> e, string name, IMessageStringSet resSub, CultureInfo culture, string v) {
		string num = FormatEnum(resSub, culture, v);
		return new TaggedProperty(e, name, num, culture, false);
	}

	static string FormatEnum(IMessageStringSet resSub, CultureInfo culture, string v) {
		var offset = resSub.GetStringRequired(nameof(TaggedPropertiesResources.CharacterOffset))[0];
		string num = ((char)(v[0] - '0' + offset)).ToString(culture);
		// Only '+' or '-' may follow the digit. Any other second character throws a
		// FormatException, unlike the CWA-SIS generator, which leaves the digit bare.
		if (v.Length > 1) num = v[1] switch { // Precision
			'+' => string.Format(culture, resSub.GetStringRequired(nameof(TaggedPropertiesResources.Upper)), num),
			'-' => string.Format(culture, resSub.GetStringRequired(nameof(TaggedPropertiesResources.Lower)), num),
			_ => throw new FormatException(string.Format(CultureInfo.InvariantCulture, "Invalid value '{0}' for Intensity:JMA.", v)),
		};
		return num;
	}

	// https://www.data.jma.go.jp/svd/eew/data/nc/shindokyoka/shindokyoka.html
	static string InstrumentalToEnum(double value) {
		// Each bound is exclusive. 4.5 and 4.99 map to "5-", 5.0 maps to "5+", and everything from
		// 6.5 up, including values above 7, maps to "7". Negative values map to "0".
		return value switch {
			< 0.5 => "0",
			< 1.5 => "1",
			< 2.5 => "2",
			< 3.5 => "3",
			< 4.5 => "4",
			< 5.0 => "5-",
			< 5.5 => "5+",
			< 6.0 => "6-",
			< 6.5 => "6+",
			_ => "7",
		};
	}
}
