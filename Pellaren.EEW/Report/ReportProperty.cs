using System.Globalization;

namespace Pellaren.EEW.Report;

/// <summary>
/// A property of a report: its tag and the culture it was made in.
/// </summary>
public class ReportProperty(KeyValuePair<TagTypeKey, object?> tag, CultureInfo culture) {
	public KeyValuePair<TagTypeKey, object?> Tag { get; } = tag;
	public CultureInfo Culture { get; } = culture;
	public float Severity { get; set; }
	public int AccuracyOrder { get; set; }
}
