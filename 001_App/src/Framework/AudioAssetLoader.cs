namespace Framework {
	/// <summary>Opens the audio files that come with the program, for the given engines and usage.</summary>
	public abstract class AudioAssetLoader {
		protected AudioAssetLoader(string[] engineTypes, Pellaren.Audio.AudioUsage usage) {
			EngineTypes = engineTypes;
			Usage = usage;
		}

		/// <summary>The file types the loader opens, e.g. ".wav".</summary>
		public string[] EngineTypes { get; }
		public Pellaren.Audio.AudioUsage Usage { get; }

		/// <summary>The asset's stream, or null when there is no such asset.</summary>
		protected abstract Stream? OpenAssetStream(string path);
	}
}

namespace Pellaren.Audio {
	/// <summary>What the sound is for; its value comes from hidden data.</summary>
	public enum AudioUsage { }
}
