/*
 * Shared kilometre and centimetre-per-second units, each defined twice: as a plain Unit used for
 * conversion and as a NamedUnit used for display.
 */
using Pellaren.EEW.Measure;
using Pellaren.Measure;

namespace Pellaren.EEW.TaggedProperties;

internal static class DerivedMeasures {
	public static Unit Kilometre = Units.Metre.WithPrefix(1000);
	public static NamedUnit NamedKilometre = NamedUnits.Metre.WithPrefix(NamedMetricPrefixes.Kilo);
	public static Unit CentimetrePerSecond = Units.Metre.WithPrefix(0.01) / Units.Second;
	public static NamedUnit NamedCentimetrePerSecond = NamedUnits.Metre.WithPrefix(NamedMetricPrefixes.Centi) / NamedUnits.Second;
}
