namespace Pellaren.EEW.TaggedProperties {
	/// <summary>
	/// Describes the style of intervals.
	/// </summary>
	public enum IntervalStyle {
		/// <summary>
		/// Use uncertainty form.
		/// </summary>
		Uncertainty,
		/// <summary>
		/// Use interval form.
		/// </summary>
		Interval
	}
}
