using System.Globalization;
using Pellaren.Measure;

namespace Pellaren.EEW.Measure;

/// <summary>How a quantity shows its unit.</summary>
public enum UnitStyle {
	Symbol,
}

/// <summary>
/// A unit with its symbol, e.g. "km".
/// </summary>
public sealed class NamedUnit(string symbol, Unit unit) {
	readonly string _symbol = symbol;
	public Unit Unit { get; } = unit;

	/// <summary>Appends the unit symbol to the formatted number; a dimensionless unit adds nothing.</summary>
	public string FormatQuantity(string value, ref CultureInfo culture, UnitStyle style) =>
		_symbol.Length == 0 ? value : string.Format(culture, "{0} {1}", value, _symbol);

	public NamedUnit WithPrefix(NamedMetricPrefix prefix) => new(prefix.Symbol + _symbol, Unit.WithPrefix(prefix.Factor));

	public static NamedUnit operator /(NamedUnit a, NamedUnit b) => new(a._symbol + "/" + b._symbol, a.Unit / b.Unit);
}

public static class NamedUnits {
	public static readonly NamedUnit Dimensionless = new("", Units.Dimensionless), Metre = new("m", Units.Metre), Second = new("s", Units.Second);
}

public sealed record NamedMetricPrefix(string Symbol, double Factor);

public static class NamedMetricPrefixes {
	public static readonly NamedMetricPrefix Kilo = new("k", 1000), Centi = new("c", 0.01);
}
