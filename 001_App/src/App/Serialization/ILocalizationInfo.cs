namespace App.Serialization {
	public interface ILocalizationInfo {
		string Key { get; }
		string Culture { get; }
		string Fallback { get; }
		string Prefix { get; }

		/// <summary>
		/// Default members that implementers may leave as they are.
		/// </summary>
		public string Separator => null;
		public string Suffix => "<unreadable>";
		public string Placeholder => null;
	}
}
