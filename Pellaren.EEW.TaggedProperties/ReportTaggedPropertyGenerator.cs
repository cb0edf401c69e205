/*
 * Supplies names for report tags, looked up by the text of the tag key under ReportName, with the
 * FullLength entry as fallback. GenerateCore returns null for every tag, so no value text is
 * produced.
 */
using System.Collections.Generic;
using System.Globalization;

namespace Pellaren.EEW.TaggedProperties;

/// <summary>
/// A generator of report properties.
/// </summary>
public class ReportTaggedPropertyGenerator : TaggedPropertyGenerator {

	/// <inheritdoc/>
	protected override IMessageStringSet GetNameStringSet(KeyValuePair<TagTypeKey, object> tag, IMessageStringSet res) {
		var resReport = res.GetStringSetRequired(nameof(TaggedPropertiesResources.ReportName));
		return resReport.GetStringSet(tag.Key.ToString()) ?? resReport.GetStringSetRequired(nameof(TaggedPropertiesResources.FullLength));
	}

	/// <inheritdoc/>
	public override TagTypeKey TypeKey => TagTypeKeys.Report;

	/// <inheritdoc/>
	protected override TaggedProperty GenerateCore(KeyValuePair<TagTypeKey, object> e, string name, IMessageStringSet res, CultureInfo culture) {
		return null;
	}
}
