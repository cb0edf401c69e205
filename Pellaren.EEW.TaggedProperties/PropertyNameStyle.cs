namespace Pellaren.EEW.TaggedProperties {
	/// <summary>
	/// Describes the style of property names.
	/// </summary>
	public enum PropertyNameStyle {
		/// <summary>
		/// Use the default name.
		/// </summary>
		Default,
		/// <summary>
		/// Use the literal name.
		/// </summary>
		Literal
	}
}
