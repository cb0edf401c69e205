/*
 * Formats hypocenter depth tags as quantities. Values are extracted against kilometres with the
 * zero-to-infinity model and displayed in named kilometres by default. A plain quantity is rounded
 * to zero fractional digits, so it shows whole kilometres.
 */
using Pellaren.EEW.Measure;
using Pellaren.Measure;
using System.Collections.Generic;

namespace Pellaren.EEW.TaggedProperties;

/// <summary>
/// A generator of the hypocenter depth property.
/// </summary>
public class HypocenterDepthTaggedPropertyGenerator : QuantityTaggedPropertyGenerator {

	/// <inheritdoc/>
	public HypocenterDepthTaggedPropertyGenerator() : base(DerivedMeasures.NamedKilometre, new RoundingDigits(0, RoundingDigitsMode.Fractional)) { }

	/// <inheritdoc/>
	public override TagTypeKey TypeKey => TagTypeKeys.HypocenterDepth;

	/// <inheritdoc/>
	protected override Unit CanonicalUnit => DerivedMeasures.Kilometre;

	/// <inheritdoc/>
	protected override QuantityModel QuantityModel => QuantityModels.LinearZeroInfinity;

	/// <inheritdoc/>
	protected override IMessageStringSet GetNameStringSet(KeyValuePair<TagTypeKey, object> tag, IMessageStringSet res) {
		// The name comes from the HypocenterDepthName set, and there is no GetStringSet fallback
		// here.
		return res.GetStringSetRequired(nameof(TaggedPropertiesResources.HypocenterDepthName));
	}
}
