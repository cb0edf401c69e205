using Pellaren.Common.Compat;
using System.Collections.Generic;
using System.Globalization;

namespace Pellaren.EEW.TaggedProperties {
	/// <summary>
	/// Represents a tagged property generator.
	/// </summary>
	public abstract class TaggedPropertyGenerator : ITaggedPropertyGenerator {
		/// <summary>
		/// Constructs the <see cref="TaggedPropertyGenerator"/>.
		/// </summary>
		protected TaggedPropertyGenerator() { }

		/// <inheritdoc/>
		public TaggedPropertyLength Length { get; set; } = TaggedPropertyLength.Medium;

		/// <inheritdoc/>
		public abstract TagTypeKey TypeKey { get; }

		/// <summary>
		/// Gets the name string set.
		/// </summary>
		protected abstract IMessageStringSet GetNameStringSet(KeyValuePair<TagTypeKey, object?> tag, IMessageStringSet res);

		/// <inheritdoc/>
		public virtual TaggedProperty? Generate(KeyValuePair<TagTypeKey, object?> e, ref CultureInfo culture) {
			// Culture is passed by ref, so the resource lookup may replace it, and the replaced
			// culture is the one stored in the property.
			var res = new LocalizedResource("", ref culture).RootMessageStringSet;
			// The name is resolved before the null check so that unknown values still carry a
			// label.
			var name = GetNameStringSet(e, res).GetStringRequiredOfLength(Length);
			// A null value never reaches GenerateCore. It becomes the Unknown text at the
			// configured length.
			if (e.Value == null) {
				return new(e, name, res.GetStringSetRequired("Unknown").GetStringRequiredOfLength(Length), culture, true);
			}
			// A null return from GenerateCore means no property is produced for this tag.
			return GenerateCore(e, name, res, culture);
		}

		/// <summary>
		/// Generates an instance of <see cref="TaggedProperty"/>.
		/// </summary>
		/// <param name="e">The tag.</param>
		/// <param name="name">The name of the tagged property generated.</param>
		/// <param name="res">The resource for this tagged property.</param>
		/// <param name="culture">The culture of this tagged property.</param>
		protected abstract TaggedProperty? GenerateCore(KeyValuePair<TagTypeKey, object?> e, string name, IMessageStringSet res, CultureInfo culture);
	}
}
