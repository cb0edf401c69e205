/*
 * Names tsunami arrival tags but never builds a value, so a property appears only when the value
 * is null, holding the Unknown label from the base class.
 */
using System.Collections.Generic;
using System.Globalization;

namespace Pellaren.EEW.TaggedProperties {
	/// <summary>
	/// Represents a <b>TsunamiArrival</b> tagged property generator.
	/// </summary>
	public class TsunamiArrivalTaggedPropertyGenerator : TaggedPropertyGenerator {
		/// <inheritdoc/>
		protected override IMessageStringSet GetNameStringSet(KeyValuePair<TagTypeKey, object?> tag, IMessageStringSet res) {
			return res.GetStringSetRequired("TsunamiArrivalName");
		}

		/// <inheritdoc/>
		public override TagTypeKey TypeKey => "TsunamiArrival";

		/// <inheritdoc/>
		protected override TaggedProperty? GenerateCore(KeyValuePair<TagTypeKey, object?> e, string name, IMessageStringSet res, CultureInfo culture) {
			// Every non-null value ends here with no property.
			return null;
		}
	}
}
