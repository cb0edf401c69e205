namespace Pellaren.EEW.TaggedProperties {
	/// <summary>
	/// Describes the style of intensity to display.
	/// </summary>
	public enum IntensityDisplayStyle {
		/// <summary>
		/// Use both category and decimal.
		/// </summary>
		CategoryWithDecimal,
		/// <summary>
		/// Use category only.
		/// </summary>
		CategoryOnly,
		/// <summary>
		/// Use decimal only.
		/// </summary>
		DecimalOnly,
	}
}
