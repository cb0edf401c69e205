namespace Pellaren.EEW.TaggedProperties {
	/// <summary>
	/// Describes the rounding involved in generating a tagged property.
	/// </summary>
	public enum RoundingDigitsMode {
		/// <summary>
		/// Rounding digits specifies fractional digits.
		/// </summary>
		Fractional,
		/// <summary>
		/// Rounding digits specifies significant digits.
		/// </summary>
		Significant
	}

	/// <summary>
	/// Describes the rounding involved in generating a tagged property.
	/// </summary>
	public struct RoundingDigits {
		/// <summary>
		/// Constructs a <see cref="RoundingDigits"/>.
		/// </summary>
		public RoundingDigits(int digits, RoundingDigitsMode mode) {
			// Digits is not validated. With Fractional, 1 keeps one digit after the point (2.46 →
			// 2.5). With Significant, 1 keeps one leading digit (246 → 200).
			Digits = digits;
			Mode = mode;
		}

		/// <summary>
		/// Gets or sets the digits used in rounding.
		/// </summary>
		public int Digits;

		/// <summary>
		/// Gets or sets the mode used in rounding.
		/// </summary>
		public RoundingDigitsMode Mode;
	}
}
