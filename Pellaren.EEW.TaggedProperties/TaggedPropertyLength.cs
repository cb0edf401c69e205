namespace Pellaren.EEW.TaggedProperties {
	/// <summary>
	/// Describes the length of the tagged property.
	/// </summary>
	public enum TaggedPropertyLength {
		/// <summary>
		/// Extremely short length.
		/// </summary>
		Tiny = 0x00,
		/// <summary>
		/// Short length.
		/// </summary>
		Narrow = 0x20,
		/// <summary>
		/// Same as <see cref="Narrow"/>.
		/// </summary>
		Short = Narrow,
		/// <summary>
		/// Medium length.
		/// </summary>
		Medium = 0x40,
		/// <summary>
		/// Long length.
		/// </summary>
		Wide = 0x80,
		/// <summary>
		/// Full length.
		/// </summary>
		Full = 0xff,
	}
}
