namespace Pellaren.EEW.TaggedProperties;

/// <summary>
/// Keys of the embedded TaggedPropertiesResources.json.
/// </summary>
internal static class TaggedPropertiesResources {
	internal const string Tiny = nameof(Tiny), Narrow = nameof(Narrow), Medium = nameof(Medium), Wide = nameof(Wide),
		FullLength = nameof(FullLength), HypocenterDepthName = nameof(HypocenterDepthName),
		IntensityCSISName = nameof(IntensityCSISName), IntensityCWAName = nameof(IntensityCWAName),
		IntensityCWANameLiteral = nameof(IntensityCWANameLiteral), IntensitySubdivided = nameof(IntensitySubdivided),
		CharacterOffset = nameof(CharacterOffset), Upper = nameof(Upper), Lower = nameof(Lower),
		IntensityCWADefaultAffix = nameof(IntensityCWADefaultAffix), IntensityJMALPGMName = nameof(IntensityJMALPGMName),
		IntensityJMAName = nameof(IntensityJMAName), IntensityJMANameLiteral = nameof(IntensityJMANameLiteral),
		Parentheses = nameof(Parentheses), IntensityMMIName = nameof(IntensityMMIName), MagnitudeName = nameof(MagnitudeName),
		ReportName = nameof(ReportName), IntervalGT = nameof(IntervalGT), IntervalGE = nameof(IntervalGE),
		IntervalLT = nameof(IntervalLT), IntervalLE = nameof(IntervalLE), Uncertainty = nameof(Uncertainty),
		UncertaintyLU = nameof(UncertaintyLU);
}
