using Pellaren.EEW.Measure;
using Pellaren.Measure;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Pellaren.EEW.TaggedProperties;

/// <summary>
/// A base generator of quantity properties.
/// </summary>
public abstract class QuantityTaggedPropertyGenerator : TaggedPropertyGenerator {

	/// <summary>
	/// The midpoint rounding mode.
	/// </summary>
	public MidpointRounding MidpointRounding { get; set; } = MidpointRounding.AwayFromZero;

	/// <summary>
	/// The maximum allowed digits.
	/// </summary>
	public RoundingDigits MaximumDigits { get; set; } = new RoundingDigits(4, RoundingDigitsMode.Significant);

	/// <summary>
	/// The default digits.
	/// </summary>
	public RoundingDigits DefaultDigits { get; set; }

	/// <summary>
	/// The digits of the uncertainty.
	/// </summary>
	public RoundingDigits UncertaintyDigits { get; set; } = new RoundingDigits(1, RoundingDigitsMode.Significant);

	/// <summary>
	/// The rounding of the uncertainty.
	/// </summary>
	public UncertaintyRounding UncertaintyRounding { get; set; } = UncertaintyRounding.RoundingUp;

	/// <summary>
	/// The display unit.
	/// </summary>
	public NamedUnit? Unit { get; set; }

	/// <summary>
	/// The display style of the unit.
	/// </summary>
	public UnitStyle UnitStyle { get; set; }

	/// <summary>
	/// The display style of the uncertainty.
	/// </summary>
	public UncertaintyStyle UncertaintyStyle { get; set; } = UncertaintyStyle.UpperAndLowerUncertainty;

	/// <summary>
	/// The display style of the interval.
	/// </summary>
	public IntervalStyle IntervalStyle { get; set; } = IntervalStyle.Interval;

	/// <inheritdoc/>
	protected QuantityTaggedPropertyGenerator(NamedUnit defaultUnit, RoundingDigits defaultDigits) {
		Unit = defaultUnit;
		DefaultDigits = defaultDigits;
	}

	/// <inheritdoc/>
	protected override TaggedProperty GenerateCore(KeyValuePair<TagTypeKey, object> e, string name, IMessageStringSet res, CultureInfo culture) {
		// Returns null, and therefore no property, when the value cannot be read as a quantity of
		// the canonical unit.
		var s = GenerateWrappedValueString(e, res, culture, out _, out _);
		if (s == null) return null;
		return new TaggedProperty(e, name, s, culture, IsUncomparable);
	}

	/// <summary>
	/// Generates a value string.
	/// </summary>
	/// <param name="e"></param>
	/// <param name="res"></param>
	/// <param name="culture"></param>
	/// <param name="valueUnc"></param>
	/// <param name="cmp"></param>
	/// <returns></returns>
	protected string? GenerateWrappedValueString(KeyValuePair<TagTypeKey, object> e, IMessageStringSet res, CultureInfo culture, out ValueWithUncertainty valueUnc, out int cmp) {
		if (!QuantityHelpers.TryExtractQuantityValue(e.Value, CanonicalUnit, QuantityModel, out valueUnc, out cmp)) return null;
		var value = GenerateValueString(e, res, culture, valueUnc, cmp);
		// A nonzero cmp means only a bound is known: negative for a lower bound, positive for an
		// upper bound.
		if (cmp != 0) {
			if (e.Value is IInterval iv) {
				// An open endpoint selects a strict comparison format (GT or LT); a closed
				// endpoint selects an inclusive one (GE or LE).
				var affixFormat = res.GetStringSetRequired(cmp < 0 ? iv.EndpointTypes.HasFlag(IntervalEndpointTypes.LeftOpen) ? nameof(TaggedPropertiesResources.IntervalGT) : nameof(TaggedPropertiesResources.IntervalGE) : iv.EndpointTypes.HasFlag(IntervalEndpointTypes.RightOpen) ? nameof(TaggedPropertiesResources.IntervalLT) : nameof(TaggedPropertiesResources.IntervalLE));
				value = string.Format(culture, affixFormat.GetStringRequiredOfLength(Length), value);
			}
		}
		return value;
	}

	/// <inheritdoc cref="GetQuantityString(Quantity, CultureInfo)"/>
	protected virtual string GenerateValueString(KeyValuePair<TagTypeKey, object> e, IMessageStringSet res, CultureInfo culture, ValueWithUncertainty valueUnc, int cmp) {
		return e.Value switch {
			Quantity q => GetQuantityString(q, culture),
			QuantityInc qInc when cmp == 0 => GetQuantityIncString(qInc, culture),
			QuantityInc qInc => GetQuantityIncEndpointString(qInc, cmp, culture),
			QuantityUnc qUnc when cmp == 0 => GetQuantityUncString(qUnc, res, culture),
			_ => GetQuantityString(new Quantity(valueUnc.Value, CanonicalUnit), culture),
		};
	}

	/// <summary>
	/// The comparability of the property.
	/// </summary>
	protected virtual bool IsUncomparable => false;

	/// <summary>
	/// The canonical unit.
	/// </summary>
	protected abstract Unit CanonicalUnit { get; }

	/// <summary>
	/// The quantity model.
	/// </summary>
	protected abstract QuantityModel QuantityModel { get; }

	/// <summary>
	/// Generates a quantity string.
	/// </summary>
	/// <param name="quantity"></param>
	/// <param name="culture"></param>
	/// <returns></returns>
	protected string GetQuantityString(Quantity quantity, CultureInfo culture) {
		// Unit is set by the constructor, so the null-forgiving operator relies on callers not
		// clearing it.
		string value = GetQuantityValueString(quantity.To(Unit!.Unit).Value, DefaultDigits, MidpointRounding, culture);
		return Unit.FormatQuantity(value, ref culture, UnitStyle);
	}

	/// <summary>
	/// Generates a quantity string.
	/// </summary>
	/// <param name="qInc"></param>
	/// <param name="culture"></param>
	/// <returns></returns>
	protected string GetQuantityIncString(QuantityInc qInc, CultureInfo culture) {
		qInc = qInc.To(Unit!.Unit);
		// Resolution follows the full increment width; for example an uncertainty of 0.05 gives a
		// width of 0.1, so one fractional digit.
		string value = GetQuantityValueString(qInc.Value, new RoundingDigits(LeastSignificantDigit(2.0 * qInc.Uncertainty), RoundingDigitsMode.Fractional), MidpointRounding, culture);
		return Unit.FormatQuantity(value, ref culture, UnitStyle);
	}

	/// <summary>
	/// Generates a quantity string.
	/// </summary>
	/// <param name="qInc"></param>
	/// <param name="cmp"></param>
	/// <param name="culture"></param>
	/// <returns></returns>
	protected string GetQuantityIncEndpointString(QuantityInc qInc, int cmp, CultureInfo culture) {
		qInc = qInc.To(Unit!.Unit);
		// Shows the lower limit for a lower bound and the upper limit for an upper bound, rounded
		// to the uncertainty's precision.
		var limit = cmp < 0 ?  qInc.MinValue : qInc.MaxValue;
		string value = GetQuantityValueString(limit.Value, new RoundingDigits(GetUncertaintyFractionalDigits(qInc.Uncertainty), RoundingDigitsMode.Fractional), MidpointRounding, culture);
		return Unit.FormatQuantity(value, ref culture, UnitStyle);
	}

	/// <summary>
	/// Generates a quantity string.
	/// </summary>
	/// <param name="qUnc"></param>
	/// <param name="res"></param>
	/// <param name="culture"></param>
	/// <returns></returns>
	protected string GetQuantityUncString(QuantityUnc qUnc, IMessageStringSet res, CultureInfo culture) {
		qUnc = qUnc.To(Unit!.Unit);
		var uncBase = Math.Max(qUnc.LowerUncertainty, qUnc.UpperUncertainty);
		// Determine whether uncertainty can be unified
		double uncAsy = Math.Log(qUnc.LowerUncertainty / qUnc.UpperUncertainty);
		string q;
		if (UncertaintyStyle == UncertaintyStyle.Hidden || double.IsNaN(uncAsy)) {
			// With no uncertainty shown, precision still follows the wider side; for example an
			// uncertainty of 0.3 gives a width of 0.6, so one fractional digit.
			q = GetQuantityValueString(qUnc.Value, new RoundingDigits(LeastSignificantDigit(2.0 * uncBase), RoundingDigitsMode.Fractional), MidpointRounding, culture);
		}
		else if (UncertaintyStyle == UncertaintyStyle.UnifiedUncertainty || Math.Abs(uncAsy) < 1e-5) {
			int uncDigits = GetUncertaintyFractionalDigits(uncBase);
			q = string.Format(culture,
				res.GetStringSetRequired(nameof(TaggedPropertiesResources.Uncertainty)).GetStringRequiredOfLength(Length),
				GetQuantityValueString(
					qUnc.Value,
					new RoundingDigits(uncDigits, RoundingDigitsMode.Fractional),
					MidpointRounding, culture
				),
				GetUncertaintyValueString(
					uncBase,
					UncertaintyRounding,
					uncDigits,
					MidpointRounding, culture
				)
			);
		}
		else {
			// Asymmetric uncertainties take their precision from the smaller side, so that side
			// keeps its significant digit.
			var uncMin = Math.Min(qUnc.LowerUncertainty, qUnc.UpperUncertainty);
			int uncDigits = GetUncertaintyFractionalDigits(uncMin > 0 ? uncMin : uncBase);
			q = string.Format(culture,
				res.GetStringSetRequired(nameof(TaggedPropertiesResources.UncertaintyLU)).GetStringRequiredOfLength(Length),
				GetQuantityValueString(
					qUnc.Value,
					new RoundingDigits(uncDigits, RoundingDigitsMode.Fractional),
					MidpointRounding, culture
				),
				GetUncertaintyValueString(
					qUnc.LowerUncertainty,
					UncertaintyRounding,
					uncDigits,
					MidpointRounding, culture
				),
				GetUncertaintyValueString(
					qUnc.UpperUncertainty,
					UncertaintyRounding,
					uncDigits,
					MidpointRounding, culture
				)
			);
		}
		return Unit.FormatQuantity(q, ref culture, UnitStyle);
	}

	/// <summary>
	/// Generates a value string.
	/// </summary>
	/// <param name="value"></param>
	/// <param name="digits"></param>
	/// <param name="midpointRounding"></param>
	/// <param name="culture"></param>
	/// <returns></returns>
	protected string GetQuantityValueString(double value, RoundingDigits digits, MidpointRounding midpointRounding, CultureInfo culture) {
		// Most Significant Digit = e
		// (Index change relative to number of actual significant digits)
		int lsd = LeastSignificantDigit(value);
		// e is one below the count of fractional digits at the leading digit; for example 123.4
		// gives lsd -2 and e -3, so four significant digits gives 1 fractional digit, which shows
		// 123.4.
		int e = lsd - 1;

		// (Digits relative to MSD)
		// Int16.MaxValue = infinity
		int maxDigits = MaximumDigits.Mode == RoundingDigitsMode.Significant ? e + MaximumDigits.Digits : MaximumDigits.Digits;

		// (Digits relative to MSD)
		int digitsTarget = digits.Mode == RoundingDigitsMode.Significant ? e + digits.Digits : digits.Digits;

		// Digits = min(target, max)
		int digitsFinal = Math.Min(maxDigits, digitsTarget);
		// Math.Round takes at most 15 digits; an exact zero needs none
		if (digitsFinal > 15) digitsFinal = value == 0.0 ? 0 : 15;

		// Round and convert to string
		return GetRoundedValueString(value, digitsFinal, midpointRounding, culture);
	}

	/// <summary>
	/// Generates an uncertainty string.
	/// </summary>
	/// <param name="value"></param>
	/// <param name="uncertaintyRounding"></param>
	/// <param name="digits"></param>
	/// <param name="midpointRounding"></param>
	/// <param name="culture"></param>
	/// <returns></returns>
	protected string GetUncertaintyValueString(double value, UncertaintyRounding uncertaintyRounding, int digits, MidpointRounding midpointRounding, CultureInfo culture) {
		return uncertaintyRounding switch {
			UncertaintyRounding.MidpointRounding => GetQuantityValueString(value, new RoundingDigits(digits, RoundingDigitsMode.Fractional), midpointRounding, culture),
			_ => GetRoundedUpValueString(value, digits, culture),
		};
	}

	/// <inheritdoc cref="Math.Round(double, int, MidpointRounding)"/>
	/// <inheritdoc cref="double.ToString(string, IFormatProvider)"/>
	static string GetRoundedValueString(double value, int digits, MidpointRounding midpointRounding, CultureInfo culture) {
		if (digits >= 0) {
			value = Math.Round(value, digits, midpointRounding);
		}
		else {
			// Negative digits round to tens, hundreds and so on; for example 1234 with digits -2
			// becomes 1200.
			double exp = Math.Pow(10.0, -digits);
			value /= exp;
			value = Math.Round(value, midpointRounding);
			value *= exp;
		}
		// Negative digits still print no fractional part.
		return value.ToString("F" + Math.Max(0, digits), culture);
	}

	/// <summary>
	/// Round a value up to the specified digits and converts it to string.
	/// </summary>
	/// <inheritdoc cref="GetRoundedValueString(double, int, MidpointRounding, CultureInfo)"/>
	/// <returns></returns>
	static string GetRoundedUpValueString(double value, int digits, CultureInfo culture) {
		// Rounding up keeps the shown uncertainty at least as large as the true one; for example
		// 0.12 at one fractional digit becomes 0.2.
		double exp = Math.Pow(10.0, -digits);
		value /= exp;
		value = Math.Ceiling(Math.Round(value, 9));
		value *= exp;
		return value.ToString("F" + Math.Max(0, digits), culture);
	}

	static int LeastSignificantDigit(double value) {
		// Zero has no leading digit, so it returns a sentinel meaning unlimited precision.
		if (value == 0.0) return short.MaxValue;
		value = Math.Abs(value);
		// Gives the negated power of ten of the leading digit; for example 0.05 gives 2 and 350
		// gives -2.
		return -(int)Math.Floor(Math.Log10(value));
	}

	int GetUncertaintyFractionalDigits(double uncertainty) {
		int uncDigits;
		// e2 = e - 1 + d
		if (UncertaintyDigits.Mode == RoundingDigitsMode.Significant) {
			int e2 = LeastSignificantDigit(uncertainty);
			// For one significant digit this is the leading digit's position; for example 0.3
			// gives 1 fractional digit, and 25 with two significant digits gives 0.
			uncDigits = e2 + UncertaintyDigits.Digits - 1;
		}
		else {
			uncDigits = UncertaintyDigits.Digits;
		}
		return uncDigits;
	}
}
