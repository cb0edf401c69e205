/*
 * Gives tide tags a name chosen by the tag's key but never builds a value, so a property is
 * produced only for a null value, carrying the base class's Unknown label.
 */
using System.Collections.Generic;
using System.Globalization;

namespace Pellaren.EEW.TaggedProperties {
	/// <summary>
	/// Represents a tide tagged property generator.
	/// </summary>
	public class TideTaggedPropertyGenerator : TaggedPropertyGenerator {
		/// <inheritdoc/>
		protected override IMessageStringSet GetNameStringSet(KeyValuePair<TagTypeKey, object?> tag, IMessageStringSet res) {
			var names = res.GetStringSetRequired("TideName");
			// A name set keyed by the tag's key is used when present; otherwise the set under the
			// empty key is required.
			return names.GetStringSet(tag.Key.ToString()) ?? names.GetStringSetRequired("");
		}

		/// <inheritdoc/>
		public override TagTypeKey TypeKey => "Tide";

		/// <inheritdoc/>
		protected override TaggedProperty? GenerateCore(KeyValuePair<TagTypeKey, object?> e, string name, IMessageStringSet res, CultureInfo culture) {
			return null;
		}
	}
}
