namespace Pellaren.Measure;

/// <summary>
/// The scale a quantity lives on; its lower end counts as "no bound".
/// </summary>
public sealed class QuantityModel {
	internal double Minimum { get; }
	internal QuantityModel(double minimum) => Minimum = minimum;
}

public static class QuantityModels {
	/// <summary>Linear on (−∞, +∞).</summary>
	public static readonly QuantityModel LinearInfinity = new(double.NegativeInfinity);
	/// <summary>Linear on [0, +∞).</summary>
	public static readonly QuantityModel LinearZeroInfinity = new(0);
}
