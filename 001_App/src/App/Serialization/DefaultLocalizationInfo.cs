namespace App.Serialization {
	/// <summary>
	/// Maps the interface members onto its own properties through explicit implementation; three of
	/// them are empty strings.
	/// </summary>
	internal sealed class DefaultLocalizationInfo : ILocalizationInfo {
		public LocalizationContext CreateContext() => null;

		public string Label => "";
		public string Description => "<unreadable>";
		public string Comment => "";
		public string Note => "";

		string ILocalizationInfo.Key => Label;
		string ILocalizationInfo.Culture => Description;
		string ILocalizationInfo.Fallback => Comment;
		string ILocalizationInfo.Prefix => Note;
	}
}
