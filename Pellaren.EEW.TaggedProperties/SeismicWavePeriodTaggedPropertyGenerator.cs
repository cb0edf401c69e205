/*
 * Formats a seismic wave period tag in seconds through the quantity base generator, with an
 * exception for interval values. An interval is shown only by its lower bound, floored to whole
 * seconds and rounded to one significant digit. Any other value falls back to the base formatting,
 * which rounds to one fractional digit.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Pellaren.EEW.Measure;
using Pellaren.Measure;
using Pellaren.Common.Compat;

namespace Pellaren.EEW.TaggedProperties {
	/// <summary>
	/// Represents a seismic wave period tagged property generator.
	/// </summary>
	public class SeismicWavePeriodTaggedPropertyGenerator : QuantityTaggedPropertyGenerator {
		/// <summary>
		/// Constructs the <see cref="SeismicWavePeriodTaggedPropertyGenerator"/>.
		/// </summary>
		public SeismicWavePeriodTaggedPropertyGenerator()
			: base(NamedUnits.Second, new(1, RoundingDigitsMode.Fractional)) { }

		/// <inheritdoc/>
		public override TagTypeKey TypeKey => "SeismicWavePeriod";

		/// <inheritdoc/>
		protected override Unit CanonicalUnit => Units.Second;
		/// <inheritdoc/>
		protected override QuantityModel QuantityModel => QuantityModels.LinearZeroInfinity;
		/// <inheritdoc/>
		protected override bool IsUncomparable => true;

		/// <inheritdoc/>
		protected override IMessageStringSet GetNameStringSet(KeyValuePair<TagTypeKey, object?> tag, IMessageStringSet res) {
			return res.GetStringSetRequired("SeismicWavePeriodName");
		}
		/// <inheritdoc/>
		protected override string GenerateValueString(KeyValuePair<TagTypeKey, object?> e, IMessageStringSet res, CultureInfo culture, ValueWithUncertainty valueUnc, int cmp) {
			// This path is taken only when the value is an interval and its lower bound can be
			// read as a quantity in seconds.
			if (e.Value is IInterval ivl &&
				QuantityHelpers.TryExtractQuantityValue(ivl.MinValue, CanonicalUnit, QuantityModel, out var minVal)) {
				// The lower bound is floored in seconds before it is converted to the display
				// unit, so an interval from 7.8 s to 12 s shows as 7 s when the display unit is
				// seconds.
				return Unit.FormatQuantity(
					GetQuantityValueString(CanonicalUnit.To(MathF.Floor((float)minVal), Unit.Unit), new RoundingDigits(1, RoundingDigitsMode.Significant), MidpointRounding, culture),
					ref culture,
					UnitStyle
				);
			}
			// Non-interval values, or intervals whose minimum is not a usable quantity, get the
			// constructor's one-fractional-digit rounding.
			return base.GenerateValueString(e, res, culture, valueUnc, cmp);
		}
	}
}
