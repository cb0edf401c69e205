namespace Pellaren.EEW.TaggedProperties;

/// <summary>
/// A generator of the CSIS intensity property.
/// </summary>
public class IntensityCSISTaggedPropertyGenerator : IntensityMMITaggedPropertyGenerator {

	/// <inheritdoc/>
	public override TagTypeKey TypeKey => TagTypeKeys.IntensityCSIS;

	/// <inheritdoc/>
	protected override string IntensityNameKey => nameof(TaggedPropertiesResources.IntensityCSISName);
}
