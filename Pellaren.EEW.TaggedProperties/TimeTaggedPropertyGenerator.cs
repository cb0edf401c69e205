/*
 * Renders time tags in one of two ways. A numeric value becomes a relative past, present or future
 * label. A DateTimeOffset becomes a date string in the configured time zone, optionally followed
 * by its offset. Other keys and value types give no property.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Pellaren.EEW.TaggedProperties {
	/// <summary>
	/// Represents a time tagged property generator.
	/// </summary>
	public class TimeTaggedPropertyGenerator : TaggedPropertyGenerator {
		/// <inheritdoc/>
		protected override IMessageStringSet GetNameStringSet(KeyValuePair<TagTypeKey, object?> tag, IMessageStringSet res) {
			return res.GetStringSetRequired("TimeName");
		}

		/// <inheritdoc/>
		public override TagTypeKey TypeKey => TagTypeKeys.Time;

		/// <summary>
		/// The date and time format.
		/// </summary>
		public string Format { get; set; } = "G";
		/// <summary>
		/// The time zone to display.
		/// </summary>
		public TimeZoneInfo TimeZone { get; set; } = TimeZoneInfo.Local;
		/// <summary>
		/// Whether to display time zone.
		/// </summary>
		public bool DoDisplayTimeZone { get; set; }

		/// <inheritdoc/>
		protected override TaggedProperty? GenerateCore(KeyValuePair<TagTypeKey, object?> e, string name, IMessageStringSet res, CultureInfo culture) {
			// Only the exact Time key is handled here.
			if (e.Key != TagTypeKeys.Time) return null;

			// A DateTime value converts to IConvertible, but ToSingle throws for it, so it is
			// caught and then rejected below.
			if (e.Value is IConvertible c) {
				try {
					var value = c.ToSingle(CultureInfo.InvariantCulture);
					// This relative label carries a null name; for example, -3 gives TimeValuePast
					// and NaN gives TimeValueUnknown.
					return new(e, null, res.GetStringSetRequired(value switch {
						< 0 => "TimeValuePast",
						0 => "TimeValuePresent",
						> 0 => "TimeValueFuture",
						_ => "TimeValueUnknown",
					}).GetStringRequiredOfLength(Length), culture, true);
				}
				catch (FormatException) { }
				catch (InvalidCastException) { }
			}
			if (!(e.Value is DateTimeOffset time)) return null;

			// With a null TimeZone the value keeps its own offset, and that offset is then always
			// appended.
			if (TimeZone != null)
				time = TimeZoneInfo.ConvertTime(time, TimeZone);
			var str = time.ToString(Format, culture);
			if (TimeZone == null || DoDisplayTimeZone)
				str = string.Format(culture, "{0} ({1})", str, time.Offset.ToOffsetString());
			return new(e, name, str, culture, true);
		}
	}
}
