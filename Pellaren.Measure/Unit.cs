namespace Pellaren.Measure;

/// <summary>
/// A unit: a factor to the SI unit of its dimension (exponents of length and time).
/// </summary>
public sealed class Unit {
	readonly double _factor;
	readonly int _length, _time;

	internal Unit(double factor, int length, int time) {
		_factor = factor;
		_length = length;
		_time = time;
	}

	/// <summary>This unit scaled by <paramref name="factor"/>; 1000 makes a kilo unit.</summary>
	public Unit WithPrefix(double factor) => new(_factor * factor, _length, _time);

	public static Unit operator /(Unit a, Unit b) => new(a._factor / b._factor, a._length - b._length, a._time - b._time);

	internal bool IsCompatible(Unit other) => _length == other._length && _time == other._time;

	/// <summary>Converts a number in this unit to <paramref name="target"/>.</summary>
	/// <exception cref="InvalidOperationException">The units have different dimensions.</exception>
	public double To(double value, Unit target) {
		if (!IsCompatible(target)) throw new InvalidOperationException("Units of different dimensions.");
		return value * _factor / target._factor;
	}
}

public static class Units {
	public static readonly Unit Dimensionless = new(1, 0, 0), Metre = new(1, 1, 0), Second = new(1, 0, 1);
}
