/*
 * Runs each tagged property generator through Gen under the invariant culture. It checks the key,
 * formatted value, condition and flags for plain numbers, unit quantities, quantities with
 * uncertainty, intervals, strings and times. Most tests are data-driven. Each row pairs one input
 * with the exact text expected, so every row is a worked example of a formatting rule. A null
 * result means the generator declined the input.
 */
using System.Globalization;
using Pellaren.EEW.Measure;
using Pellaren.EEW.TaggedProperties;
using Pellaren.Measure;
using Xunit;

namespace Pellaren.EEW.Tests.Libraries;

public class TaggedPropertyTests {
	/// <summary>
	/// A minimal IInterval whose ends may be bare numbers, Quantity values or null. It is closed at
	/// both ends unless stated otherwise.
	/// </summary>
	record Interval(object? MinValue, object? MaxValue, IntervalEndpointTypes EndpointTypes = IntervalEndpointTypes.Closed) : IInterval;

	static readonly Unit Km = Units.Metre.WithPrefix(1000);

	/// <summary>
	/// The tag key is the generator's own TypeKey unless one is passed in. The culture goes by ref
	/// because a generator may replace it.
	/// </summary>
	static TaggedProperty? Gen(ITaggedPropertyGenerator g, object? value, TagTypeKey? key = null) {
		var culture = CultureInfo.InvariantCulture;
		return g.Generate(new(key ?? g.TypeKey, value), ref culture);
	}

	[Fact]
	public void IssueExamplesFormat() {
		var mag = Gen(new MagnitudeTaggedPropertyGenerator { Length = TaggedPropertyLength.Short }, 6.54)!;
		Assert.Equal(("M", "6.5", false), (mag.Key, mag.Value, mag.IsUncomparable));
		// 10500 m is 10.5 km, and the expected "11 km" shows the half is rounded upward, not to
		// the even 10.
		Assert.Equal("11 km", Gen(new HypocenterDepthTaggedPropertyGenerator(), new Quantity(10500, Units.Metre))!.Value);
		var jma = Gen(new IntensityJMATaggedPropertyGenerator(), 4.6)!;
		Assert.Equal(("JMA seismic intensity", "5-", "(4.6)"), (jma.Key, jma.Value, jma.Condition));
	}

	[Fact]
	public void NullValueGivesNameAndUnknown() {
		var p = Gen(new TsunamiArrivalTaggedPropertyGenerator { Length = TaggedPropertyLength.Short }, null)!;
		Assert.Equal(("Arrival", "?", true), (p.Key, p.Value, p.IsUncomparable));
		// A string is not a valid arrival value, so the generator gives no property at all.
		Assert.Null(Gen(new TsunamiArrivalTaggedPropertyGenerator(), "x"));
	}

	/// <summary>
	/// A bare 6 still gets one decimal. A kilometre quantity and a string are rejected. Symmetric
	/// uncertainty prints as ±, and asymmetric as -lower+upper. 0.12 is rounded up to 0.2. 0.07
	/// keeps two decimals, and the value follows it with 6.50. An infinite or missing upper end
	/// gives ≥ or &gt;, a missing lower end gives &lt;, and a closed 6–7 range gives its midpoint
	/// 6.5.
	/// </summary>
	public static TheoryData<object, string?> Magnitudes => new() {
		{ 6.54, "6.5" }, { 6, "6.0" }, { 1234.56, "1235" }, { new Quantity(6.5, Units.Dimensionless), "6.5" },
		{ new QuantityInc(6.5, 0.05, Units.Dimensionless), "6.5" }, { new Quantity(10, Km), null }, { "6.5", null },
		{ new QuantityUnc(6.5, 0.3, 0.3, Units.Dimensionless), "6.5±0.3" },
		{ new QuantityUnc(6.5, 0.2, 0.4, Units.Dimensionless), "6.5-0.2+0.4" },
		{ new QuantityUnc(6.5, 0.12, 0.12, Units.Dimensionless), "6.5±0.2" },
		{ new QuantityUnc(6.5, 0.07, 0.07, Units.Dimensionless), "6.50±0.07" },
		{ new QuantityUnc(6.5, 0, 0.4, Units.Dimensionless), "6.5-0.0+0.4" },
		{ new Interval(7.0, double.PositiveInfinity), "≥7.0" },
		{ new Interval(7.0, null, IntervalEndpointTypes.LeftOpen), ">7.0" },
		{ new Interval(null, 3.0, IntervalEndpointTypes.RightOpen), "<3.0" },
		{ new Interval(6.0, 7.0), "6.5" },
	};

	[Theory, MemberData(nameof(Magnitudes))]
	public void MagnitudeRoundsToItsPrecision(object value, string? expected) =>
		Assert.Equal(expected, Gen(new MagnitudeTaggedPropertyGenerator { Length = TaggedPropertyLength.Short }, value)?.Value);

	[Theory]
	[InlineData(UncertaintyStyle.Hidden, UncertaintyRounding.RoundingUp, TaggedPropertyLength.Short, "6.5")]
	[InlineData(UncertaintyStyle.UpperAndLowerUncertainty, UncertaintyRounding.MidpointRounding, TaggedPropertyLength.Short, "6.5±0.1")]
	[InlineData(UncertaintyStyle.UpperAndLowerUncertainty, UncertaintyRounding.RoundingUp, TaggedPropertyLength.Full, "6.5 ± 0.2")]
	public void UncertaintyStyles(UncertaintyStyle style, UncertaintyRounding rounding, TaggedPropertyLength length, string expected) {
		var g = new MagnitudeTaggedPropertyGenerator { UncertaintyStyle = style, UncertaintyRounding = rounding, Length = length };
		Assert.Equal(expected, Gen(g, new QuantityUnc(6.5, 0.12, 0.12, Units.Dimensionless))!.Value);
	}

	/// <summary>
	/// A bare 30 is read as kilometres. 12345 km is written 12350 with the default digits but 12000
	/// with two significant digits. A 0–10 km interval reads "10 km or less".
	/// </summary>
	public static TheoryData<object, int, string> Depths => new() {
		{ new Quantity(10.4, Km), 0, "10 km" }, { 30, 0, "30 km" }, { new Quantity(12345, Km), 0, "12350 km" },
		{ new Quantity(12345, Km), 2, "12000 km" }, { new Quantity(0, Km), 2, "0 km" },
		{ new QuantityUnc(0, 0, 0, Km), 0, "0 km" }, { new QuantityUnc(10, 0.3, 0.3, Km), 0, "10.0 ± 0.3 km" },
		{ new Interval(new Quantity(0, Km), new Quantity(10, Km)), 0, "10 km or less" },
	};

	[Theory, MemberData(nameof(Depths))]
	public void DepthInKilometres(object value, int significantDigits, string expected) {
		var g = new HypocenterDepthTaggedPropertyGenerator();
		// Zero means keep the generator's default digits.
		if (significantDigits > 0) g.DefaultDigits = new(significantDigits, RoundingDigitsMode.Significant);
		Assert.Equal(expected, Gen(g, value)!.Value);
	}

	/// <summary>
	/// 1.25 m is rounded up to 1.3. A lower end alone reads "or more". 0.1234 m/s is converted to
	/// centimetres per second.
	/// </summary>
	public static TheoryData<ITaggedPropertyGenerator, object, string> Others => new() {
		{ new TsunamiHeightTaggedPropertyGenerator(), new Quantity(1.25, Units.Metre), "1.3 m" },
		{ new TsunamiHeightTaggedPropertyGenerator(), new Interval(new Quantity(3, Units.Metre), null), "3.0 m or more" },
		{ new SvaTaggedPropertyGenerator(), new Quantity(0.1234, Units.Metre / Units.Second), "12.3 cm/s" },
		{ new SeismicWavePeriodTaggedPropertyGenerator(), new Interval(2.7, 5.0, IntervalEndpointTypes.RightOpen), "2 s" },
		{ new SeismicWavePeriodTaggedPropertyGenerator(), new Interval(0.5, 2.0, IntervalEndpointTypes.RightOpen), "0 s" },
	};

	[Theory, MemberData(nameof(Others))]
	public void TsunamiAndWaveQuantities(ITaggedPropertyGenerator g, object value, string expected) =>
		Assert.Equal(expected, Gen(g, value)!.Value);

	/// <summary>
	/// 4.5 already counts as "5-" while 4.49 stays "4". -0.5 shows category "0" with the raw value
	/// in the condition. DecimalOnly drops the condition. Valid category strings pass through
	/// unchanged.
	/// </summary>
	[Theory]
	[InlineData(4.6, IntensityDisplayStyle.CategoryWithDecimal, "5-", "(4.6)")]
	[InlineData(4.5, IntensityDisplayStyle.CategoryWithDecimal, "5-", "(4.5)")]
	[InlineData(4.49, IntensityDisplayStyle.CategoryOnly, "4", null)]
	[InlineData(6.5, IntensityDisplayStyle.CategoryOnly, "7", null)]
	[InlineData(-0.5, IntensityDisplayStyle.CategoryWithDecimal, "0", "(-0.5)")]
	[InlineData(4.6, IntensityDisplayStyle.DecimalOnly, "4.6", null)]
	[InlineData("6+", IntensityDisplayStyle.CategoryWithDecimal, "6+", null)]
	[InlineData("3", IntensityDisplayStyle.CategoryWithDecimal, "3", null)]
	public void JmaCategories(object value, IntensityDisplayStyle style, string expected, string? condition) {
		var p = Gen(new IntensityJMATaggedPropertyGenerator { Style = style }, value)!;
		Assert.Equal((expected, condition), (p.Value, p.Condition));
	}

	[Fact]
	public void JmaRejectsBadCategory() =>
		Assert.Throws<FormatException>(() => Gen(new IntensityJMATaggedPropertyGenerator(), "5x"));

	/// <summary>
	/// MMI values become Roman numerals. 7.5 goes up to VIII with a condition, and the Tiny length
	/// drops the condition. A numeric string is parsed without a condition, and a word is rejected.
	/// The CWA generator accepts only strings, so a bare 5 gives null.
	/// </summary>
	public static TheoryData<ITaggedPropertyGenerator, object, string?, string?> OtherIntensities => new() {
		{ new IntensityMMITaggedPropertyGenerator(), 7, "VII", null },
		{ new IntensityMMITaggedPropertyGenerator { Style = IntensityDisplayStyle.DecimalOnly }, 7, "7", null },
		{ new IntensityMMITaggedPropertyGenerator(), 7.5, "VIII", "(7.5)" },
		{ new IntensityMMITaggedPropertyGenerator { Length = TaggedPropertyLength.Tiny }, 7.5, "VIII", null },
		{ new IntensityMMITaggedPropertyGenerator(), "6.5", "VII", null },
		{ new IntensityMMITaggedPropertyGenerator(), "strong", null, null },
		{ new IntensityCSISTaggedPropertyGenerator(), 8.2, "VIII", "(8.2)" },
		{ new IntensityCWASISTaggedPropertyGenerator(), "5+", "5+", null },
		{ new IntensityCWASISTaggedPropertyGenerator(), "4", "4", null },
		{ new IntensityCWASISTaggedPropertyGenerator(), "5x", "5", null },
		{ new IntensityCWASISTaggedPropertyGenerator(), 5, null, null },
		{ new IntensityJMALPGMTaggedPropertyGenerator(), 2.5, "2.5", null },
	};

	[Theory, MemberData(nameof(OtherIntensities))]
	public void MmiCwaAndLpgmCategories(ITaggedPropertyGenerator g, object value, string? expected, string? condition) {
		var p = Gen(g, value);
		Assert.Equal((expected, condition), (p?.Value, p?.Condition));
	}

	/// <summary>
	/// 02:10:09 at -05:00 is 07:10:09 UTC, which is 16:10:09 in a +09:00 zone. With no zone, the
	/// value keeps its own offset.
	/// </summary>
	[Theory]
	[InlineData(9, "2024-01-01 16:10:09 (+09:00)")]
	[InlineData(null, "2024-01-01 02:10:09 (-05:00)")]
	public void TimeWithOffset(int? zoneHours, string expected) {
		var g = new TimeTaggedPropertyGenerator {
			Format = "yyyy-MM-dd HH:mm:ss", DoDisplayTimeZone = true,
			TimeZone = zoneHours is int h ? TimeZoneInfo.CreateCustomTimeZone("z", TimeSpan.FromHours(h), "z", "z") : null!,
		};
		var time = new DateTimeOffset(2024, 1, 1, 2, 10, 9, TimeSpan.FromHours(-5));
		Assert.Equal(("Time", expected), (Gen(g, time)!.Key, Gen(g, time)!.Value));
		// Under a key the generator does not handle, it returns null.
		Assert.Null(Gen(g, time, TagTypeKeys.Magnitude));
	}

	/// <summary>
	/// A float is read as a relative time and gets no key. A negative value is in the past, zero is
	/// now and NaN is unknown.
	/// </summary>
	[Theory]
	[InlineData(-5f, "In the past")]
	[InlineData(0f, "Now")]
	[InlineData(float.NaN, "Unknown time")]
	public void RelativeTime(float value, string expected) {
		var p = Gen(new TimeTaggedPropertyGenerator(), value)!;
		Assert.Equal((null, expected), (p.Key, p.Value));
	}

	/// <summary>
	/// Returns its text and swaps the culture to "en", so the test can see that the property
	/// records the culture the localizable reported.
	/// </summary>
	sealed class Text : ILocalizable<string> {
		public string GetLocalizedValue(ref CultureInfo culture) { culture = CultureInfo.GetCultureInfo("en"); return "Near coast"; }
	}

	[Fact]
	public void DescriptionIsLocalizedText() {
		var p = Gen(new DescriptionPropertyGenerator(), new Text())!;
		Assert.Equal((null, "Near coast", "en", true), (p.Key, p.Value, p.Culture.Name, p.IsUncomparable));
		// A plain string is not a localizable value, so it is rejected.
		Assert.Null(Gen(new DescriptionPropertyGenerator(), "plain"));
	}

	[Theory]
	[InlineData(-1, "Pull")]
	[InlineData(0, "None")]
	[InlineData(double.NaN, "Unknown")]
	public void Polarity(double value, string expected) => Assert.Equal(expected, Gen(new PolarityTaggedPropertyGenerator(), value)!.Value);
}
