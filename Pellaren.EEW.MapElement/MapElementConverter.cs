using System.Globalization;

namespace Pellaren.EEW.MapElement;

/// <summary>
/// Makes a map element of a value by the first generator that accepts it.
/// </summary>
public sealed class MapElementConverter(object? context, IEnumerable<IMapElementGenerator> generators) {
	/// <summary>The app's generator context, for the generators.</summary>
	public object? Context { get; } = context;

	/// <returns>The element, or null when no generator accepts the value.</returns>
	public MapFeatureElement? Convert(object value, ref CultureInfo culture) {
		foreach (var generator in generators) {
			if (generator.Generate(this, value, ref culture) is { } element) return element;
		}
		return null;
	}
}

public interface IMapElementGenerator {
	/// <returns>The element, or null when the value is not this generator's.</returns>
	MapFeatureElement? Generate(MapElementConverter converter, object value, ref CultureInfo culture);
}
