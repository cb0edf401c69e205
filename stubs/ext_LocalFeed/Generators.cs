// Part of the stand-in for the maker's source extension (see LocalFeed.cs): the report, feature and speech
// generators for LocalFeed messages, each made by a builder without settings.
using System.ComponentModel.Composition;
using System.Globalization;
using Pellaren.EEW;
using Pellaren.EEW.Features;
using Pellaren.EEW.Report;
using Pellaren.EEW.TTS;
using Pellaren.Measure;
using Generators;

namespace LocalFeed;

/// <summary>A report made from a message; the feature generator reads the epicentre from <see cref="Message"/>.</summary>
public sealed class LocalFeedReport(LocalFeedMessage message) : ReportModel {
	public LocalFeedMessage Message { get; } = message;
}

static class Feed {
	public static readonly CultureInfo English = CultureInfo.GetCultureInfo("en");
	public static readonly Unit Kilometre = Units.Metre.WithPrefix(1000);

	public static Quantity? DepthOf(LocalFeedMessage m) => m.Depth is double d ? new Quantity(d, Kilometre) : null;

	/// <summary>The instrumental intensity at which a JMA class begins, plus a quarter; 0 when unknown.</summary>
	public static float SeverityOf(string? intensity) => intensity switch {
		null or "" => 0,
		"5-" => 4.75f, "5+" => 5.25f, "6-" => 5.75f, "6+" => 6.25f,
		_ => char.IsAsciiDigit(intensity[0]) ? intensity[0] - '0' : 0,
	};

	/// <summary>The place the message names, else the host's name of the epicentre.</summary>
	public static string NameOf(LocalFeedMessage m, Func<double, double, string?> nameLocation) =>
		!string.IsNullOrEmpty(m.Place) ? m.Place
		: m.Latitude is double lat && m.Longitude is double lon ? nameLocation(lat, lon) ?? "" : "";
}

sealed record RevisionKey(int? Serial, bool IsFinalRevision, bool IsCancellation) : IReportRevisionKey;

/// <summary>The event a report covers: a later report of the event covers an earlier one.</summary>
sealed record EventUnitKey(string EventId) : IReportUnitKey {
	public bool IsCoveredBy(IReportUnitKey other) => Equals(other);
}

sealed class LocalFeedReportGenerator : IGenerator<ReportModel> {
	public Type SourceType => typeof(LocalFeedMessage);

	public ReportModel? Generate(object source, object? context, ref CultureInfo culture) {
		var m = (LocalFeedMessage)source;
		var host = context as IReportGeneratorContext;
		var propertyCulture = culture;
		int specificity = 0;
		string location = Feed.NameOf(m, (lat, lon) => {
			CultureInfo? actual = null;
			return host != null && host.NameLocation(lat, lon, propertyCulture, ref actual, out var name, out specificity) ? name : null;
		});
		List<ReportProperty> properties = [];
		if (host != null) {
			foreach (var (key, value) in new KeyValuePair<TagTypeKey, object?>[] {
				new(TagTypeKeys.IntensityJMA, m.Intensity), new(TagTypeKeys.Magnitude, m.Magnitude),
				new(TagTypeKeys.HypocenterDepth, Feed.DepthOf(m)), new(TagTypeKeys.Time, m.Time),
			}) {
				if (value is null) continue;
				var c = propertyCulture;
				if (host.TaggedPropertyCollection.Generate(new(key, value), ref c) is not { } property) continue;
				if (key == TagTypeKeys.IntensityJMA) property.Severity = Feed.SeverityOf(m.Intensity);
				properties.Add(property);
			}
		}
		DateTimeOffset? invalidated = null;
		if (m.Time is { } time && host != null && host.TimeLimit.Ticks < DateTimeOffset.MaxValue.UtcTicks - time.UtcTicks)
			invalidated = time + host.TimeLimit;
		culture = Feed.English;
		return new LocalFeedReport(m) {
			Id = m.EventId,
			EventId = m.EventId,
			Title = "Earthquake early warning",
			Source = "LocalFeed",
			Location = location,
			Predicate = "Earthquake",
			Culture = Feed.English,
			Time = m.Time,
			InvalidatedTime = invalidated,
			RevisionKey = new RevisionKey(m.Serial, m.Final, m.Cancel),
			Properties = properties,
			UnitKeys = [new EventUnitKey(m.EventId)],
			LocationSpecificity = specificity,
		};
	}
}

sealed class LocalFeedFeatureGenerator : IGenerator<Feature> {
	public Type SourceType => typeof(LocalFeedReport);

	public Feature? Generate(object source, object? context, ref CultureInfo culture) {
		var report = (LocalFeedReport)source;
		var m = report.Message;
		if (m.Latitude is not double lat || m.Longitude is not double lon) return null;
		culture = report.Culture;
		return new Feature(new Geometry(lon, lat)) {
			[TagTypeKeys.Name] = report.Location,
			[TagTypeKeys.Magnitude] = m.Magnitude,
			[TagTypeKeys.HypocenterDepth] = Feed.DepthOf(m),
			[TagTypeKeys.IntensityJMA] = m.Intensity,
		};
	}
}

sealed class LocalFeedSpeechGenerator : IGenerator<TTSEntry> {
	public Type SourceType => typeof(LocalFeedMessage);

	public TTSEntry? Generate(object source, object? context, ref CultureInfo culture) {
		var m = (LocalFeedMessage)source;
		var host = context as ITTSMessageGeneratorContext;
		var en = Feed.English;
		string place = Feed.NameOf(m, (lat, lon) => {
			CultureInfo? actual = null;
			return host != null && host.NameLocation(lat, lon, en, ref actual, out var name) ? name : null;
		});
		if (place.Length == 0) place = "an unknown place";
		string text;
		if (m.Cancel) text = $"The earthquake early warning for {place} is cancelled.";
		else {
			text = string.Format(en, "Earthquake early warning{0}: {1}", m.Final ? ", final report" : "", place);
			if (m.Magnitude is double mag) text += string.Format(en, ", magnitude {0:0.0}", mag);
			if (m.Depth is double depth) text += string.Format(en, ", depth {0:0} kilometres", depth);
			if (!string.IsNullOrEmpty(m.Intensity))
				text += ", maximum intensity " + m.Intensity.Replace("-", " lower").Replace("+", " upper");
			text += ".";
		}
		culture = en;
		return new TTSEntry(text, en);
	}
}

[Export(typeof(IBuilder<IGenerator<ReportModel>>))]
sealed class ReportGeneratorBuilder() : Builder("LocalFeed reports"), IBuilder<IGenerator<ReportModel>> {
	public override object Build(ref CultureInfo culture) => new LocalFeedReportGenerator();
}

[Export(typeof(IBuilder<IGenerator<Feature>>))]
sealed class FeatureGeneratorBuilder() : Builder("LocalFeed epicentres"), IBuilder<IGenerator<Feature>> {
	public override object Build(ref CultureInfo culture) => new LocalFeedFeatureGenerator();
}

[Export(typeof(IBuilder<IGenerator<TTSEntry>>))]
sealed class SpeechGeneratorBuilder() : Builder("LocalFeed speech"), IBuilder<IGenerator<TTSEntry>> {
	public override object Build(ref CultureInfo culture) => new LocalFeedSpeechGenerator();
}
