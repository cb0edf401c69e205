namespace Framework {
	/// <summary>Opens the audio files that come with the program, for the given engines and usage.</summary>
	public abstract class AudioAssetLoader {
		protected AudioAssetLoader(string[] engineTypes, Pellaren.Audio.AudioUsage usage) { }

		/// <summary>The asset's stream, or null when there is no such asset.</summary>
		protected abstract Stream? OpenAssetStream(string path);
	}
}

namespace Pellaren.Audio {
	/// <summary>What the sound is for; its value comes from hidden data.</summary>
	public enum AudioUsage { }
}
