using System;

namespace Pellaren.EEW.TaggedProperties {
	/// <summary>
	/// Describes the rounding options of uncertainties.
	/// </summary>
	public enum UncertaintyRounding {
		/// <summary>
		/// Rounding to nearest.
		/// </summary>
		MidpointRounding,
		/// <summary>
		/// Rounding up.
		/// </summary>
		RoundingUp
	}
}
