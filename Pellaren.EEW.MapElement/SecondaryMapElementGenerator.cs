/*
 * Turns a feature into a group by passing each feature it includes back through the same
 * converter, so an included feature may become a marker or another nested group.
 */
using System.Globalization;
using Pellaren.EEW.Features;

namespace Pellaren.EEW.MapElement;

/// <summary>
/// Makes a group of the elements of the features a feature includes (<see cref="TagTypeKeys.Includes"/>).
/// </summary>
public sealed class SecondaryMapElementGenerator : IMapElementGenerator {
	public MapFeatureElement? Generate(MapElementConverter converter, object value, ref CultureInfo culture) {
		if (value is not Feature f) return null;
		var children = new List<MapFeatureElement>();
		foreach (var child in f.GetValues<Feature>(TagTypeKeys.Includes)) {
			// The culture is passed by reference, so a change one child's generator makes carries
			// on to later children.
			if (converter.Convert(child, ref culture) is { } element) children.Add(element);
		}
		// Returning null lets the converter try its next generator.
		return children.Count == 0 ? null : new GroupElement(f, children);
	}

	sealed class GroupElement(Feature feature, List<MapFeatureElement> children) : MapFeatureGroupElement(feature) {
		public override IReadOnlyCollection<MapFeatureElement> Children => children;
		public override IEnumerable<MapFeatureRenderer> Renderers => [];
	}
}
