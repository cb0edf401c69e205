using System.Globalization;

namespace Pellaren.EEW;

public static class TimeSpanExtensions {
	/// <summary>Formats a UTC offset as "+09:00" or "-05:00".</summary>
	public static string ToOffsetString(this TimeSpan offset) =>
		(offset < TimeSpan.Zero ? "-" : "+") + offset.Duration().ToString(@"hh\:mm", CultureInfo.InvariantCulture);
}
