/*
 * Describes the desktop environment: speech output for audio, and the directories for assets,
 * cache, logs, temporary files and data.
 */
using System.IO;

namespace App
{
	sealed class AppEnvironment : Platform.PlatformEnvironment, App.Serialization.ILocalizationInfo
	{
		public Framework.AudioOutput CreateAudioOutput()
		{
			return new SpeechPlayer();
		}
		public string BasePath { get { return DefaultBasePath; } }
		/// <summary>
		/// Only the assets directory is computed, joining a name decoded from the blob under
		/// RootPath on each access.
		/// </summary>
		public string AssetsDirectory { get { return Path.Combine(RootPath, Decoding.Decoder<Decoding.DefaultScope>.DecodeString(DataBlob.Blob, 0, 11, 151, 2003878149)); } }
		public string CachePath { get { return DefaultCachePath; } }
		public string LogPath { get { return DefaultLogPath; } }
		public string TempPath { get { return DefaultTempPath; } }
		public string DataPath { get { return DefaultDataPath; } }
	}
}
