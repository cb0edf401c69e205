using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Avalonia.Media;

namespace App.Serialization {
	/// Provides the parameters for font fallback matching.
	public struct FontKey : IEquatable<FontKey> {
		/// <summary>
		/// FontKey is a struct, so dictionary keys are copies. Using the setters on a local value
		/// never changes a key already stored in the cache.
		/// </summary>
		CultureInfo culture; FontStyle style; FontWeight weight; FontStretch stretch;
		/// Initializes an instance of <see cref="FontKey"/>.
		/// <param name="cul">The culture of the text to be matched.</param>
		/// <param name="sty">The style of the text to be matched.</param>
		/// <param name="wei">The weight of the text to be matched.</param>
		/// <param name="stc">The stretch of the text to be matched.</param>
		public FontKey(CultureInfo cul, FontStyle sty, FontWeight wei, FontStretch stc) {
			culture = cul;
			style = sty;
			weight = wei;
			stretch = stc;
		}
		/// The culture of the text to be matched.
		public CultureInfo Culture { readonly get => culture; set => culture = value; }
		/// The style of the text to be matched.
		public FontStyle Style { readonly get => style; set => style = value; }
		/// The weight of the text to be matched.
		public FontWeight Weight { readonly get => weight; set => weight = value; }
		/// The stretch of the text to be matched.
		public FontStretch Stretch { readonly get => stretch; set => stretch = value; }
		public override readonly string ToString() {
			var builder = new StringBuilder();
			builder.Append(nameof(FontKey));
			builder.Append('(');
			PrintMembers(builder);
			builder.Append(')');
			return builder.ToString();
		}
		/// <summary>
		/// This produces text like "Culture = ja-JP, Style = Normal, Weight = ..., Stretch = ...".
		/// CultureInfo prints its name.
		/// </summary>
		private readonly bool PrintMembers(StringBuilder builder) {
			builder.Append(nameof(Culture));
			builder.Append(" = ");
			builder.Append(Culture);
			builder.Append(", ");
			builder.Append(nameof(Style));
			builder.Append(" = ");
			builder.Append(Style);
			builder.Append(", ");
			builder.Append(nameof(Weight));
			builder.Append(" = ");
			builder.Append(Weight);
			builder.Append(", ");
			builder.Append(nameof(Stretch));
			builder.Append(" = ");
			builder.Append(Stretch);
			return true;
		}
		/// Compares two <see cref="FontKey"/> values for equality.
		/// <returns><c>true</c> if the two values are equal.</returns>
		public readonly override bool Equals(object? obj) => obj is FontKey key && Equals(key);
		/// Compares two <see cref="FontKey"/> values for equality.
		/// <returns><c>true</c> if the two values are equal.</returns>
		public readonly bool Equals(FontKey key) =>
			EqualityComparer<CultureInfo>.Default.Equals(culture, key.culture) &&
			EqualityComparer<FontStyle>.Default.Equals(style, key.style) &&
			EqualityComparer<FontWeight>.Default.Equals(weight, key.weight) &&
			EqualityComparer<FontStretch>.Default.Equals(stretch, key.stretch);
		/// Compares two <see cref="FontKey"/> values for inequality.
		/// <returns><c>true</c> if the two values are not equal.</returns>
		public static bool operator !=(FontKey left, FontKey right) => !(left == right);
		/// Compares two <see cref="FontKey"/> values for equality.
		/// <returns><c>true</c> if the two values are equal.</returns>
		public static bool operator ==(FontKey left, FontKey right) => left.Equals(right);
		/// Gets a hash code for the value.
		public readonly override int GetHashCode() {
			var hashCode = -1911220588;
			// In an unchecked context the multiply-and-add wraps on overflow instead of throwing.
			// Any field added to Equals must also be mixed in here, or equal keys could hash
			// differently.
			hashCode = hashCode * -1521134295 + EqualityComparer<CultureInfo>.Default.GetHashCode(culture);
			hashCode = hashCode * -1521134295 + EqualityComparer<FontStyle>.Default.GetHashCode(style);
			hashCode = hashCode * -1521134295 + EqualityComparer<FontWeight>.Default.GetHashCode(weight);
			hashCode = hashCode * -1521134295 + EqualityComparer<FontStretch>.Default.GetHashCode(stretch);
			return hashCode;
		}
		/// Deconstructs the value into its parameters.
		/// <param name="cul">The culture of the text to be matched.</param>
		/// <param name="sty">The style of the text to be matched.</param>
		/// <param name="wei">The weight of the text to be matched.</param>
		/// <param name="stc">The stretch of the text to be matched.</param>
		public readonly void Deconstruct(out CultureInfo cul, out FontStyle sty, out FontWeight wei, out FontStretch stc) {
			cul = Culture;
			sty = Style;
			wei = Weight;
			stc = Stretch;
		}
	}
}
