/*
 * Formats magnitude tags as dimensionless quantities with one fractional digit by default. Names
 * are looked up per tag key under MagnitudeName, so each magnitude kind can carry its own name.
 */
using Pellaren.EEW.Measure;
using Pellaren.Measure;
using System.Collections.Generic;

namespace Pellaren.EEW.TaggedProperties;

/// <summary>
/// A generator of the magnitude property.
/// </summary>
public class MagnitudeTaggedPropertyGenerator : QuantityTaggedPropertyGenerator {

	/// <inheritdoc/>
	public MagnitudeTaggedPropertyGenerator() : base(NamedUnits.Dimensionless, new RoundingDigits(1, RoundingDigitsMode.Fractional)) { }

	/// <inheritdoc/>
	public override TagTypeKey TypeKey => TagTypeKeys.Magnitude;

	/// <inheritdoc/>
	protected override Unit CanonicalUnit => Units.Dimensionless;

	/// <inheritdoc/>
	protected override QuantityModel QuantityModel => QuantityModels.LinearInfinity;

	/// <inheritdoc/>
	protected override IMessageStringSet GetNameStringSet(KeyValuePair<TagTypeKey, object> tag, IMessageStringSet res) {
		var resMag = res.GetStringSetRequired(nameof(TaggedPropertiesResources.MagnitudeName));
		// The text of tag.Key is the lookup key. A key with no entry of its own falls back to the
		// FullLength entry.
		return resMag.GetStringSet(tag.Key.ToString()) ?? resMag.GetStringSetRequired(nameof(TaggedPropertiesResources.FullLength));
	}
}
