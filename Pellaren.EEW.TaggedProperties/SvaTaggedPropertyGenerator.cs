using System.Collections.Generic;
using Pellaren.EEW.Measure;
using Pellaren.Measure;

namespace Pellaren.EEW.TaggedProperties {
	/// <summary>
	/// Represents a Sva tagged property generator.
	/// </summary>
	public class SvaTaggedPropertyGenerator : QuantityTaggedPropertyGenerator {
		/// <summary>
		/// Constructs the <see cref="SvaTaggedPropertyGenerator"/>.
		/// </summary>
		public SvaTaggedPropertyGenerator()
			: base(DerivedMeasures.NamedCentimetrePerSecond, new(1, RoundingDigitsMode.Fractional)) { }

		/// <inheritdoc/>
		public override TagTypeKey TypeKey => "Sva";

		/// <inheritdoc/>
		protected override Unit CanonicalUnit => DerivedMeasures.CentimetrePerSecond;
		/// <inheritdoc/>
		protected override QuantityModel QuantityModel => QuantityModels.LinearZeroInfinity;

		/// <inheritdoc/>
		protected override IMessageStringSet GetNameStringSet(KeyValuePair<TagTypeKey, object?> tag, IMessageStringSet res) {
			// Values are handled by the base class in centimetres per second, with one fractional
			// rounding digit by default. Every tag uses this name set regardless of its key.
			return res.GetStringSetRequired("SvaName");
		}
	}
}
