using System.Collections.Generic;
using Pellaren.EEW.Measure;
using Pellaren.Measure;

namespace Pellaren.EEW.TaggedProperties {
	/// <summary>
	/// Represents a tsunami height tagged property generator.
	/// </summary>
	public class TsunamiHeightTaggedPropertyGenerator : QuantityTaggedPropertyGenerator {
		/// <summary>
		/// Constructs the <see cref="TsunamiHeightTaggedPropertyGenerator"/>.
		/// </summary>
		public TsunamiHeightTaggedPropertyGenerator()
			: base(NamedUnits.Metre, new(1, RoundingDigitsMode.Fractional)) { }

		/// <inheritdoc/>
		public override TagTypeKey TypeKey => TagTypeKeys.TsunamiHeight;

		/// <inheritdoc/>
		protected override Unit CanonicalUnit => Units.Metre;
		/// <inheritdoc/>
		protected override QuantityModel QuantityModel => QuantityModels.LinearZeroInfinity;

		/// <inheritdoc/>
		protected override IMessageStringSet GetNameStringSet(KeyValuePair<TagTypeKey, object?> tag, IMessageStringSet res) {
			// Heights are handled by the base class in metres, with one fractional rounding digit
			// by default. Every tag uses this name set regardless of its key.
			return res.GetStringSetRequired("TsunamiHeightName");
		}
	}
}
