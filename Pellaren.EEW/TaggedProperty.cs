using System.Globalization;
using Pellaren.EEW.Report;

namespace Pellaren.EEW;

/// <summary>
/// A report property formatted for display: <see cref="Key"/> is the name, <see cref="Value"/> the text.
/// </summary>
public class TaggedProperty(KeyValuePair<TagTypeKey, object?> tag, string? key, string value, CultureInfo culture, bool isUncomparable)
	: ReportProperty(tag, culture) {
	public TagTypeKey Type => Tag.Key;
	public string? Key { get; } = key;
	public string Value { get; } = value;
	public bool IsUncomparable { get; } = isUncomparable;
	public string? Condition { get; set; }
}
