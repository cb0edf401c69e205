/*
 * Supplies the app's audio pieces: an asset loader that opens packaged Avalonia assets and a
 * speech player driving a system speech voice. Both take their strings and numbers from the shared
 * data blob.
 */
using System;
using System.Globalization;
using System.IO;

namespace App
{
	sealed partial class AssetStreamLoader : Framework.AudioAssetLoader
	{
		/// <summary>
		/// The base receives the engine types and an audio usage computed by XORing a constant with
		/// ValueTable.AudioUsageMask.
		/// </summary>
		public AssetStreamLoader()
			: base(GetEngineTypes(), (Pellaren.Audio.AudioUsage)(-2037050446 ^ ValueTable.AudioUsageMask))
		{ }
		protected override Stream OpenAssetStream(string path)
		{
			try
			{
				return Avalonia.Platform.AssetLoader.Open(new Uri(string.Format(CultureInfo.InvariantCulture, Decoding.Decoder<Decoding.DefaultScope>.DecodeString(DataBlob.Blob, 111, 52, 167, 258623885), path)));
			}
			catch (IOException)
			{
				// Only IOException becomes null; a malformed URI still throws.
				return null;
			}
		}
	}

	sealed partial class SpeechPlayer : Framework.SpeechPlayerBase
	{
		public SpeechPlayer()
			: base(CreateAssetLoader())
		{
			voice = new SpeechLib.SpVoiceClass();
		}
		protected override void SkipSpeech()
		{
			// Skipping is a no-op while no voice exists.
			if (voice == null) return;
			voice.Skip(Decoding.Decoder<Decoding.DefaultScope>.DecodeString(DataBlob.Blob, 214, 8, 135, -1533624484), Decoding.Decoder<Decoding.DefaultScope>.DecodeInt(DataBlob.Blob, 224, 163, 560161893));
		}
	}
}
