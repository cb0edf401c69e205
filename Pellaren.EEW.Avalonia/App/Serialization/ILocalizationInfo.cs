/*
 * Requires four path properties and an audio factory; LogPath, DataPath and Suffix have default
 * bodies that implementers may replace.
 */
namespace App.Serialization {
	public interface ILocalizationInfo {
		string BasePath { get; }
		string AssetsDirectory { get; }
		string CachePath { get; }
		string TempPath { get; }

		public string LogPath => null;
		public string Suffix => "<unreadable>";
		public string DataPath => null;
		Framework.AudioOutput CreateAudioOutput();
	}
}
