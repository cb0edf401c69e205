using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace Pellaren.EEW.TTS;

/// <summary>A text to speak and its language.</summary>
public sealed record TTSEntry(string Text, CultureInfo Culture);

/// <summary>What the host hands speech generators.</summary>
public interface ITTSMessageGeneratorContext {
	bool NameLocation(double lat, double lng, CultureInfo culture, [NotNullWhen(false)] ref CultureInfo? actualCulture, [MaybeNullWhen(false)] out string name);
}
