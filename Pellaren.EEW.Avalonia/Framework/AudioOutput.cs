using System.Globalization;

namespace Framework;

/// <summary>Where the report engine sends the text it speaks; an environment creates it.</summary>
public abstract class AudioOutput : IDisposable {
	public abstract void Speak(string text, CultureInfo culture);
	public virtual void Dispose() { }
}
