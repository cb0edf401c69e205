/*
 * Supplies a fixed ILocalizationInfo: each of the four explicit path members returns the matching
 * public property, and no audio output is created.
 */
namespace App.Serialization {
	internal sealed class DefaultLocalizationInfo : ILocalizationInfo {
		public Framework.AudioOutput CreateAudioOutput() => null;

		public string Label => "";
		public string Description => "<unreadable>";
		public string Comment => "";
		public string Note => "";

		string ILocalizationInfo.BasePath => Label;
		string ILocalizationInfo.AssetsDirectory => Description;
		string ILocalizationInfo.CachePath => Comment;
		string ILocalizationInfo.TempPath => Note;
	}
}
