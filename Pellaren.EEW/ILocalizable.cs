using System.Globalization;

namespace Pellaren.EEW;

/// <summary>
/// A value with a localized form; <paramref name="culture"/> becomes the culture found.
/// </summary>
public interface ILocalizable<T> {
	T GetLocalizedValue(ref CultureInfo culture);
}
