namespace Pellaren.Measure;

public static class QuantityHelpers {
	/// <summary>
	/// Reads a quantity, a number (taken in <paramref name="canonicalUnit"/>) or an interval.
	/// <paramref name="cmp"/> is 0 for a value, negative when only a lower bound and positive when only
	/// an upper bound is known; then the value is that bound. A closed interval gives its midpoint.
	/// </summary>
	public static bool TryExtractQuantityValue(object? value, Unit canonicalUnit, QuantityModel model, out ValueWithUncertainty valueUnc, out int cmp) {
		cmp = 0;
		valueUnc = default;
		double v;
		switch (value) {
			case QuantityInc q when q.Unit.IsCompatible(canonicalUnit): v = q.To(canonicalUnit).Value; break;
			case QuantityUnc q when q.Unit.IsCompatible(canonicalUnit): v = q.To(canonicalUnit).Value; break;
			case IInterval iv:
				bool hasMin = TryExtractQuantityValue(iv.MinValue, canonicalUnit, model, out double min) && min > model.Minimum && double.IsFinite(min);
				bool hasMax = TryExtractQuantityValue(iv.MaxValue, canonicalUnit, model, out double max) && double.IsFinite(max);
				if (!hasMin && !hasMax) return false;
				cmp = hasMin == hasMax ? 0 : hasMin ? -1 : 1;
				v = !hasMin ? max : !hasMax ? min : (min + max) / 2;
				break;
			default:
				if (!TryExtractQuantityValue(value, canonicalUnit, model, out v)) return false;
				break;
		}
		valueUnc = new(v);
		return true;
	}

	/// <summary>
	/// Reads a <see cref="Quantity"/> or a number (taken in <paramref name="canonicalUnit"/>).
	/// </summary>
	public static bool TryExtractQuantityValue(object? value, Unit canonicalUnit, QuantityModel model, out double result) {
		switch (value) {
			case Quantity q when q.Unit.IsCompatible(canonicalUnit):
				result = q.To(canonicalUnit).Value;
				return true;
			case IConvertible c and not Enum when Type.GetTypeCode(value.GetType()) is >= TypeCode.SByte and <= TypeCode.Decimal:
				result = c.ToDouble(null);
				return true;
		}
		result = 0;
		return false;
	}
}
