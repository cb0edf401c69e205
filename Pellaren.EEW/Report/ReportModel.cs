using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace Pellaren.EEW.Report {
	/// <summary>
	/// One revision of a report. Revisions of one report share <see cref="Source"/> and <see cref="Id"/>;
	/// reports about one event share <see cref="EventId"/>.
	/// </summary>
	public class ReportModel {
		public string? Id { get; init; }
		public string? EventId { get; init; }
		public string? Title { get; init; }
		public string Source { get; init; } = "";
		public string Location { get; init; } = "";
		/// <summary>What is reported of the location, e.g. "earthquake".</summary>
		public string Predicate { get; init; } = "";
		public CultureInfo Culture { get; init; } = CultureInfo.InvariantCulture;
		public DateTimeOffset? Time { get; init; }
		/// <summary>From then on the report no longer shows as current.</summary>
		public DateTimeOffset? InvalidatedTime { get; init; }
		public TimeZoneInfo? TimeZone { get; init; }
		public IReportRevisionKey? RevisionKey { get; init; }
		public IEnumerable<ReportProperty> Properties { get; init; } = [];
		/// <summary>The areas or units the report covers; a report whose units are all covered by later reports is hidden.</summary>
		public IReadOnlyCollection<IReportUnitKey> UnitKeys { get; init; } = [];
		/// <summary>Higher = a more precise location.</summary>
		public int LocationSpecificity { get; init; }
	}

	public interface IReportRevisionKey {
		int? Serial { get; }
		bool IsFinalRevision { get; }
		bool IsCancellation { get; }
	}

	public interface IReportUnitKey {
		bool IsCoveredBy(IReportUnitKey other);
	}

	public enum ReportChangeKind { Added, Removed }

	public enum ReportTheme { }

	public static class ReportModule {
		public static string DefaultName => "Reports";
	}

	/// <summary>What the host hands report generators.</summary>
	public interface IReportGeneratorContext {
		/// <summary>Formats report tags into properties.</summary>
		TaggedPropertySet TaggedPropertyCollection { get; }
		/// <summary>How long a report stays current.</summary>
		TimeSpan TimeLimit { get; }
		bool NameLocation(double lat, double lng, CultureInfo culture, [NotNullWhen(false)] ref CultureInfo? actualCulture, [MaybeNullWhen(false)] out string name, out int depth);
	}
}

namespace Pellaren.EEW.Surveys {
	public interface IReportSubSurveyItem<T> {
		/// <summary>The severity of a report that carries no property.</summary>
		const float AdditionalReportSeverity = 0f;
	}

	public sealed class Survey { }
}

namespace Pellaren.EEW {
	public sealed record Localized<T>(T Value, CultureInfo Culture);

	/// <summary>Formats a tag with the generator of its key.</summary>
	public class TaggedPropertySet(IEnumerable<ITaggedPropertyGenerator> generators) {
		readonly Dictionary<TagTypeKey, ITaggedPropertyGenerator> _generators = generators.ToDictionary(g => g.TypeKey);

		/// <summary>Null when no generator takes the key or it yields no property.</summary>
		public TaggedProperty? Generate(KeyValuePair<TagTypeKey, object?> tag, ref CultureInfo culture) =>
			_generators.TryGetValue(tag.Key, out var g) ? g.Generate(tag, ref culture) : null;
	}
}
