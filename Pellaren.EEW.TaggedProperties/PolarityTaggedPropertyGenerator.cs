/*
 * Turns a polarity tag into a localized label by reading its value as a single-precision number
 * and choosing a pull, none or push string from its sign.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Pellaren.EEW.TaggedProperties {
	/// <summary>
	/// Represents a polarity tagged property generator.
	/// </summary>
	public class PolarityTaggedPropertyGenerator : TaggedPropertyGenerator {
		/// <inheritdoc/>
		protected override IMessageStringSet GetNameStringSet(KeyValuePair<TagTypeKey, object?> tag, IMessageStringSet res) {
			return res.GetStringSetRequired("PolarityName");
		}

		/// <inheritdoc/>
		public override TagTypeKey TypeKey => "Polarity";

		/// <inheritdoc/>
		protected override TaggedProperty? GenerateCore(KeyValuePair<TagTypeKey, object?> e, string name, IMessageStringSet res, CultureInfo culture) {
			// Values that cannot be converted give no property.
			if (e.Value is not IConvertible c) return null;
			try {
				// For example, -0.5 picks PolarityValuePull and 2 picks PolarityValuePush; NaN
				// matches none of the three comparisons and falls to Unknown.
				return new(e, name, res.GetStringSetRequired(c.ToSingle(CultureInfo.InvariantCulture) switch {
					< 0 => "PolarityValuePull",
					0 => "PolarityValueNone",
					> 0 => "PolarityValuePush",
					_ => "Unknown",
				}).GetStringRequiredOfLength(Length), culture, true);
			}
			catch(FormatException) { }
			catch(InvalidCastException) { }
			// A string that cannot be parsed, or a value with no numeric conversion, ends here
			// with no property.
			return null;
		}
	}
}
