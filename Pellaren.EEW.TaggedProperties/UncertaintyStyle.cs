namespace Pellaren.EEW.TaggedProperties {
	/// <summary>
	/// Describes the style of uncertainty representation.
	/// </summary>
	public enum UncertaintyStyle {
		/// <summary>
		/// Hides the uncertainty.
		/// </summary>
		Hidden,
		/// <summary>
		/// Use unified uncertainty.
		/// </summary>
		UnifiedUncertainty,
		/// <summary>
		/// Use upper and lower uncertainty.
		/// </summary>
		UpperAndLowerUncertainty
	}
}
