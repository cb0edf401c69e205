namespace Pellaren.Measure;

/// <summary>A value in a unit.</summary>
public readonly record struct Quantity(double Value, Unit Unit) {
	public Quantity To(Unit unit) => new(Unit.To(Value, unit), unit);
}

/// <summary>A value known to an increment: it lies within <see cref="Uncertainty"/> (half the increment) of <see cref="Value"/>.</summary>
public readonly record struct QuantityInc(double Value, double Uncertainty, Unit Unit) {
	public Quantity MinValue => new(Value - Uncertainty, Unit);
	public Quantity MaxValue => new(Value + Uncertainty, Unit);
	public QuantityInc To(Unit unit) => new(Unit.To(Value, unit), Unit.To(Uncertainty, unit), unit);
}

/// <summary>A value with its lower and upper uncertainty (non-negative sizes).</summary>
public readonly record struct QuantityUnc(double Value, double LowerUncertainty, double UpperUncertainty, Unit Unit) {
	public QuantityUnc To(Unit unit) => new(Unit.To(Value, unit), Unit.To(LowerUncertainty, unit), Unit.To(UpperUncertainty, unit), unit);
}

/// <summary>A value read from a quantity, in the canonical unit.</summary>
public readonly record struct ValueWithUncertainty(double Value);
