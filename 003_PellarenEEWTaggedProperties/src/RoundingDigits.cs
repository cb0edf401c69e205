namespace Pellaren.EEW.TaggedProperties {
	/// <summary>
	/// 指定数值类型单位间的取整方式
	/// </summary>
	/// <param name="Digits">取整位数</param>
	/// <param name="Mode">进退模式</param>
	public record struct RoundingDigits(int Digits, RoundingDigitsMode Mode);
}
