using System.Globalization;
using Pellaren.EEW;
using Pellaren.EEW.Features;

namespace PackageBrowser;

partial class FeatureViewModel {
	static readonly ReportCore.TaggedPropertyGeneratorManager s_propertyGenerator;

	/// <summary>
	/// Text is the feature's name, TagValue names what it is, Tags are its other tags; with
	/// <paramref name="isLoading"/> its included features are loaded as children.
	/// </summary>
	FeatureViewModel(Feature feature, CultureInfo culture, FeatureViewModel parent, bool isLoading) {
		_feature = feature;
		_featureCulture = culture;
		if (feature.TryGetValue(TagTypeKeys.Is, out TagTypeKey key)) {
			_key = key;
			ApplyTag(key, culture);
		}
		if (feature.TryGetValue(TagTypeKeys.Name, out string? name)) {
			Text = name;
			DisplayCulture = culture;
		}
		foreach (var tag in feature) {
			if (!MatchesTagKey(tag)) continue;
			var tagCulture = culture;
			if (s_propertyGenerator.Generate(tag, ref tagCulture) is { } property) Tags.Add(new RichTextSpan(property));
		}
		HasValue = Tags.Count > 0;
		IsLoading = isLoading;
	}
}
