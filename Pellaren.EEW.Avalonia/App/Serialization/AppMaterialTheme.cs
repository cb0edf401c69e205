/*
 * Builds the app's styles from a Fluent theme plus one palette dictionary whose theme dictionaries
 * hold Material brushes for the light and dark variants. Setting LightTheme or DarkTheme rebuilds
 * that variant's dictionary. Once these styles are added to an Application, the app's requested
 * variant is chosen from BaseTheme or from the platform's colour setting. That choice is made
 * again whenever the platform's colours change.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;
using Avalonia.Platform;
using Avalonia.Styling;
using Avalonia.Themes.Fluent;
using Material.Styles.Themes;

namespace App.Serialization;

/// <summary>
/// Inherit follows the platform's light or dark setting, which Apply reads each time it runs.
/// </summary>
public enum BaseThemeMode { Inherit, Light, Dark }

/// <summary>
/// The app's Material palette over Fluent control looks: each ThemeColors is published as Material brush keys
/// under Theme.MaterialLight / MaterialDark, and the application runs in the Material variant of its theme.
/// </summary>
public class AppMaterialTheme : Styles {
	/// <summary>
	/// The palette's ThemeDictionaries are keyed by variant and filled only by Set.
	/// </summary>
	readonly ResourceDictionary _palette = new();
	Application? _app;
	ThemeColors? _light, _dark;

	public AppMaterialTheme() {
		Add(new FluentTheme());
		Add(new Styles { Resources = _palette });
		// An owner that isn't an Application reaches Attach as null, which clears _app so Apply
		// does nothing.
		OwnerChanged += (_, _) => Attach(Owner as Application);
	}

	/// <summary>
	/// Setting this doesn't call Apply, so a change shows only at the next owner change or platform
	/// colour change.
	/// </summary>
	public BaseThemeMode BaseTheme { get; set; }
	/// <summary>
	/// The field is stored before Set runs; a null value removes that variant's brushes.
	/// </summary>
	public ThemeColors? LightTheme { get => _light; set => Set(Theme.MaterialLight, _light = value); }
	public ThemeColors? DarkTheme { get => _dark; set => Set(Theme.MaterialDark, _dark = value); }

	void Set(ThemeVariant variant, ThemeColors? colors) {
		if (colors is null) { _palette.ThemeDictionaries.Remove(variant); return; }
		var d = new ResourceDictionary();
		// Each key gets a new SolidColorBrush, so nothing is shared between variants.
		void Brush(string key, Color c) => d[key] = new SolidColorBrush(c);
		Brush("MaterialPaperBrush", colors.Paper);
		Brush("MaterialCardBackgroundBrush", colors.CardBackground);
		Brush("MaterialBodyBrush", colors.Body);
		Brush("MaterialDividerBrush", colors.Divider);
		Brush("MaterialPrimaryMidBrush", colors.Primary.Background);
		Brush("MaterialPrimaryMidForegroundBrush", colors.Primary.Foreground);
		Brush("MaterialSecondaryMidBrush", colors.Secondary.Background);
		// Unlike the other keys, this one holds a Color rather than a brush.
		d["SystemAccentColor"] = colors.Primary.Background;
		_palette.ThemeDictionaries[variant] = d;
	}

	void Attach(Application? app) {
		// Without this guard, a repeated owner event would subscribe the same app's
		// ColorValuesChanged twice.
		if (_app == app) return;
		_app = app;
		if (app?.PlatformSettings is { } platform) {
			platform.ColorValuesChanged += (_, _) => Apply();
		}
		Apply();
	}

	void Apply() {
		if (_app is null) return;
		// With Inherit and a platform reporting Dark, this gives MaterialDark; with no
		// PlatformSettings, null never equals Dark, so MaterialLight is chosen.
		var dark = BaseTheme switch {
			BaseThemeMode.Dark => true,
			BaseThemeMode.Light => false,
			_ => _app.PlatformSettings?.GetColorValues().ThemeVariant == PlatformThemeVariant.Dark,
		};
		_app.RequestedThemeVariant = dark ? Theme.MaterialDark : Theme.MaterialLight;
	}
}

public class ThemeColors {
	public Color Background { get; set; }
	public Color Body { get; set; }
	public Color BodyLight { get; set; }
	public Color CardBackground { get; set; }
	public Color Divider { get; set; }
	public Color FlatButtonRipple { get; set; }
	public Color Paper { get; set; }
	public Color TextBoxBorder { get; set; }
	public Color TextFieldBoxBackground { get; set; }
	public Color TextFieldBoxDisabledBackground { get; set; }
	public Color ValidationError { get; set; }
	/// <summary>
	/// The pairs start non-null, so Set can read Primary and Secondary without checks.
	/// </summary>
	public ColorPair Primary { get; set; } = new();
	public ColorPair Secondary { get; set; } = new();
	public ColorPair Accent { get; set; } = new();
}

public class ColorPair {
	public Color Background { get; set; }
	public Color Foreground { get; set; }
}
