using System.Globalization;

namespace App
{
	sealed partial class AssetStreamLoader
	{
		private static string[] GetEngineTypes()
		{
			return new[] { ".wav" };
		}
	}

	sealed partial class SpeechPlayer
	{
		private readonly SpeechLib.SpVoiceClass voice;

		private static Framework.AudioAssetLoader CreateAssetLoader()
		{
			return new AssetStreamLoader();
		}

		// The default voice speaks every culture; Speak returns when the text has been spoken.
		protected override void SpeakText(string text, CultureInfo culture)
		{
			voice.Speak(text, SpeechLib.SpeechVoiceSpeakFlags.SVSFDefault);
		}
	}
}
