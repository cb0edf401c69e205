using System.Text;

namespace Pellaren.EEW.Report;

public static class RomanNumerals {
	static readonly (int Value, string Text)[] s_digits = [
		(1000, "M"), (900, "CM"), (500, "D"), (400, "CD"), (100, "C"), (90, "XC"),
		(50, "L"), (40, "XL"), (10, "X"), (9, "IX"), (5, "V"), (4, "IV"), (1, "I")];

	/// <summary>Writes a positive integer in Roman numerals; zero and below give "0".</summary>
	public static string IntegerToRoman(int value) {
		if (value <= 0) return "0";
		var sb = new StringBuilder();
		foreach (var (v, text) in s_digits) {
			for (; value >= v; value -= v) sb.Append(text);
		}
		return sb.ToString();
	}
}
