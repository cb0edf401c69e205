using System.Drawing;

namespace Pellaren.EEW.Colors;

/// <summary>Turns a report severity into a level of a scale.</summary>
public interface ISeverityScheme {
	int GetLevel(float severity);

	/// <summary>China's seismic intensity scale: levels 0 to 12, severity rounded.</summary>
	public sealed class China : ISeverityScheme {
		public static China Instance { get; } = new();
		public int GetLevel(float severity) => Math.Clamp((int)MathF.Round(severity), 0, 12);
	}
}

/// <summary>The colour of a level.</summary>
public interface ISeverityColorMapping {
	Color GetColor(int level);

	/// <summary>The intensity colours of the CWA (Taiwan) map palette, shifted by <c>offset</c> levels.</summary>
	public sealed class WolfxCWA(int offset) : ISeverityColorMapping {
		public static WolfxCWA Instance { get; } = new(0);
		static readonly Color[] s_palette = [
			Color.FromArgb(255, 255, 255), Color.FromArgb(51, 255, 221), Color.FromArgb(52, 255, 50), Color.FromArgb(254, 253, 50),
			Color.FromArgb(254, 133, 50), Color.FromArgb(253, 82, 51), Color.FromArgb(196, 63, 59), Color.FromArgb(157, 70, 70),
			Color.FromArgb(154, 76, 134), Color.FromArgb(181, 31, 234),
		];
		public Color GetColor(int level) => s_palette[Math.Clamp(level + offset, 0, s_palette.Length - 1)];
	}
}

public interface IColorScheme {
	Color GetColor(float severity);
}

public sealed class SeverityBasedColorScheme(ISeverityScheme scheme, ISeverityColorMapping mapping) : IColorScheme {
	public Color GetColor(float severity) => mapping.GetColor(scheme.GetLevel(severity));
}

/// <summary>The fill, text and stroke colours of a severity.</summary>
public interface ISubColorScheme {
	(Color Fill, Color Text, Color Stroke) GetColors(float severity);

	public sealed class Default(Color fill, Color text, Color stroke) : ISubColorScheme {
		public (Color Fill, Color Text, Color Stroke) GetColors(float severity) => (fill, text, stroke);
	}
}

/// <summary>Fills with the scheme's colour, writes in black or white, whichever reads better on it.</summary>
public sealed class WrappedColorScheme(IColorScheme scheme) : ISubColorScheme {
	public (Color Fill, Color Text, Color Stroke) GetColors(float severity) {
		var fill = scheme.GetColor(severity);
		var text = fill.R * 0.299 + fill.G * 0.587 + fill.B * 0.114 > 150 ? Color.Black : Color.White;
		return (fill, text, Color.FromArgb(192, text));
	}
}
