/*
 * Formats MMI intensity tags as Roman numerals, as a decimal, or both. Integer values skip
 * quantity extraction. Other values go through the base extraction, and if that fails a
 * convertible value is rounded to the nearest integer instead. Lengths at or below zero get only
 * the rounded integer form. A subclass can override IntensityNameKey to reuse this formatting
 * under another name.
 */
using Pellaren.EEW.Measure;
using Pellaren.EEW.Report;
using Pellaren.Measure;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Pellaren.EEW.TaggedProperties;

/// <summary>
/// A generator of the MMI intensity property.
/// </summary>
public class IntensityMMITaggedPropertyGenerator : QuantityTaggedPropertyGenerator {

	/// <inheritdoc/>
	public IntensityMMITaggedPropertyGenerator() : base(NamedUnits.Dimensionless, new RoundingDigits(1, RoundingDigitsMode.Fractional)) { }

	/// <inheritdoc/>
	public override TagTypeKey TypeKey => TagTypeKeys.IntensityMMI;

	/// <inheritdoc/>
	protected override Unit CanonicalUnit => Units.Dimensionless;

	/// <inheritdoc/>
	protected override QuantityModel QuantityModel => QuantityModels.LinearInfinity;

	/// <inheritdoc/>
	protected override IMessageStringSet GetNameStringSet(KeyValuePair<TagTypeKey, object> tag, IMessageStringSet res) {
		return res.GetStringSetRequired(IntensityNameKey);
	}

	/// <summary>
	/// The MMI intensity name key.
	/// </summary>
	protected virtual string IntensityNameKey => nameof(TaggedPropertiesResources.IntensityMMIName);

	/// <summary>
	/// The display style.
	/// </summary>
	public IntensityDisplayStyle Style { get; set; }

	/// <inheritdoc/>
	protected override TaggedProperty GenerateCore(KeyValuePair<TagTypeKey, object> e, string name, IMessageStringSet res, CultureInfo culture) {
		if (TypeHelpers.IsInteger(e.Value)) {
			// Integers are converted with the invariant culture and never go through unit
			// handling.
			return GenerateFromIntegerValue(e, culture, name, ((IConvertible)e.Value).ToInt32(CultureInfo.InvariantCulture));
		}
		var instrumental = GenerateWrappedValueString(e, res, culture, out var valueUnc, out _);
		// If no quantity can be extracted, a convertible value is still rounded to a level
		// instead of being dropped; one that does not convert to a number yields no property.
		if (instrumental == null) {
			var convertible = e.Value as IConvertible;
			if (convertible == null) return null;
			try {
				// The value is rounded in single precision with the configured midpoint mode, so
				// "4.5" with AwayFromZero gives 5. A string that does not parse throws
				// FormatException, and a non-numeric type throws InvalidCastException; both are
				// caught.
				var i = (int)MathF.Round(convertible.ToSingle(CultureInfo.InvariantCulture), MidpointRounding);
				return GenerateFromIntegerValue(e, culture, name, i);
			}
			catch (FormatException) { }
			catch (InvalidCastException) { }
			return null;
		}
		double value = valueUnc.Value;
		// At this length the decimal is dropped: 3.5 becomes 4 with AwayFromZero, and the result
		// is then formatted by Style.
		if (Length <= 0) {
			var i = (int)Math.Round(value, MidpointRounding);
			return GenerateFromIntegerValue(e, culture, name, i);
		}

		TaggedProperty result;
		switch (Style) {
			case IntensityDisplayStyle.CategoryOnly:
				// The numeral is rounded from the unrounded value, so 4.46 gives IV even though
				// the decimal shown may read 4.5.
				result = new TaggedProperty(e, name, RomanNumerals.IntegerToRoman((int)Math.Round(value, MidpointRounding)), culture, false);
				break;
			case IntensityDisplayStyle.DecimalOnly:
				result = new TaggedProperty(e, name, instrumental, culture, false);
				break;
			default:
				result = new TaggedProperty(e, name, RomanNumerals.IntegerToRoman((int)Math.Round(value, MidpointRounding)), culture, false) {
					Condition = string.Format(culture, res.GetStringRequired(nameof(TaggedPropertiesResources.Parentheses)), instrumental)
				};
				break;
		}
		return result;
	}

	TaggedProperty GenerateFromIntegerValue(KeyValuePair<TagTypeKey, object> e, CultureInfo culture, string name, int value) {
		// DecimalOnly writes the integer in the display culture. Every other style gives a Roman
		// numeral, so the integer paths never attach a parenthesized condition.
		if (Style == IntensityDisplayStyle.DecimalOnly) return new TaggedProperty(e, name, value.ToString(culture), culture, false);
		return new TaggedProperty(e, name, RomanNumerals.IntegerToRoman(value), culture, false);
	}
}
