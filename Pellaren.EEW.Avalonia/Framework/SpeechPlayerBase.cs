using System.Collections.Concurrent;
using System.Globalization;

namespace Framework;

/// <summary>
/// Speaks queued texts one after another on its own thread, so Speak never waits for the voice.
/// </summary>
public abstract class SpeechPlayerBase : AudioOutput {
	readonly BlockingCollection<(string Text, CultureInfo Culture)> _queue = new();

	protected SpeechPlayerBase(AudioAssetLoader loader) {
		new Thread(Play) { IsBackground = true, Name = nameof(SpeechPlayerBase) }.Start();
	}

	public override void Speak(string text, CultureInfo culture) => _queue.Add((text, culture));

	void Play() {
		foreach (var (text, culture) in _queue.GetConsumingEnumerable()) SpeakText(text, culture);
	}

	/// <summary>Speaks one text and returns when it has been spoken.</summary>
	protected abstract void SpeakText(string text, CultureInfo culture);

	/// <summary>Cuts short the text being spoken.</summary>
	protected abstract void SkipSpeech();

	public override void Dispose() {
		_queue.CompleteAdding();
		SkipSpeech();
	}
}
