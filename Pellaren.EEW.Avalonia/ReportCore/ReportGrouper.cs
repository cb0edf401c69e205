using System.Collections;
using Pellaren.EEW;
using Pellaren.EEW.App;
using Pellaren.EEW.Report;

namespace ReportCore;

/// <summary>The revisions of one report (same source and id), oldest first.</summary>
public interface IReportTracker : IEnumerable<ReportModel> {
	/// <summary>The latest revision.</summary>
	ReportModel GetReport();
	ReportModel GetLatest() => GetReport();
	int Count { get; }
	/// <summary>The report was cancelled.</summary>
	bool IsHidden();
}

/// <summary>The trackers of one event, in the order their first revision came.</summary>
public sealed class ReportTrackerCollection : ReportGroup, IEnumerable<IReportTracker> {
	internal readonly List<IReportTracker> Trackers = [];
	public IEnumerator<IReportTracker> GetEnumerator() => Trackers.GetEnumerator();
	IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}

/// <summary>
/// Groups reports into trackers (revisions of one report: same <see cref="ReportModel.Source"/> and
/// <see cref="ReportModel.Id"/>) and trackers into events (same <see cref="ReportModel.EventId"/>; a
/// report without an event id is an event of its own tracker). Readers lock a group or tracker while
/// enumerating it.
/// </summary>
public sealed class ReportGrouper {
	readonly Dictionary<(string, string), ReportTracker> _trackers = [];
	readonly Dictionary<string, ReportTrackerCollection> _events = [];
	readonly Dictionary<ReportModel, ReportTrackerCollection> _groups = [];

	public event EventHandler<ReportTrackerCollection>? GroupAdded;
	public event Action<ReportModel, ReportChangeKind>? ReportUpdated;

	public void OnReport(ReportModel report) {
		ReportTrackerCollection? added = null;
		lock (_groups) {
			if (_groups.ContainsKey(report)) return;
			ReportTracker? tracker = null;
			if (report.Id != null) _trackers.TryGetValue((report.Source, report.Id), out tracker);
			ReportTrackerCollection group;
			if (tracker != null) group = _groups[tracker.GetReport()];
			else {
				tracker = new ReportTracker();
				if (report.Id != null) _trackers.Add((report.Source, report.Id), tracker);
				if (report.EventId == null || !_events.TryGetValue(report.EventId, out group!)) {
					added = group = new ReportTrackerCollection();
					if (report.EventId != null) _events.Add(report.EventId, group);
				}
				lock (group) group.Trackers.Add(tracker);
			}
			lock (tracker) tracker.Add(report);
			_groups.Add(report, group);
		}
		if (added != null) GroupAdded?.Invoke(this, added);
		ReportUpdated?.Invoke(report, ReportChangeKind.Added);
	}

	public ReportTrackerCollection? GetGroup(ReportModel report) {
		lock (_groups) return _groups.GetValueOrDefault(report);
	}

	sealed class ReportTracker : IReportTracker {
		readonly List<ReportModel> _revisions = [];

		public int Count => _revisions.Count;
		public ReportModel GetReport() => _revisions[^1];
		public bool IsHidden() => GetReport().RevisionKey?.IsCancellation == true;

		/// <summary>Keeps revisions with serials in serial order; one without a serial goes last.</summary>
		internal void Add(ReportModel report) {
			int i = _revisions.Count;
			if (report.RevisionKey?.Serial is int serial) {
				while (i > 0 && _revisions[i - 1].RevisionKey?.Serial is int s && s > serial) i--;
			}
			_revisions.Insert(i, report);
		}

		public IEnumerator<ReportModel> GetEnumerator() => _revisions.GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}
}

/// <summary>Most accurate first: the lowest accuracy order, then the highest severity.</summary>
public static class PropertyAccuracyComparer {
	public static IComparer<ReportProperty> Create() => Comparer<ReportProperty>.Create((x, y) => {
		int c = x.AccuracyOrder.CompareTo(y.AccuracyOrder);
		return c != 0 ? c : y.Severity.CompareTo(x.Severity);
	});
}

/// <summary>Display order: the most severe first; only properties with a text are shown.</summary>
public sealed class PropertyDisplayComparer : IComparer<ReportProperty> {
	public static PropertyDisplayComparer Create() => new();

	public int Compare(ReportProperty? x, ReportProperty? y) {
		int c = (y?.Severity ?? 0).CompareTo(x?.Severity ?? 0);
		return c != 0 ? c : (x?.AccuracyOrder ?? 0).CompareTo(y?.AccuracyOrder ?? 0);
	}

	public bool Accepts(ReportProperty property) => property is TaggedProperty t && !string.IsNullOrEmpty(t.Value);
}

public sealed class TaggedPropertyGeneratorMap(IEnumerable<ITaggedPropertyGenerator> generators) : TaggedPropertySet(generators);

public sealed class TaggedPropertyGeneratorManager(IEnumerable<ITaggedPropertyGenerator> generators) : TaggedPropertySet(generators);
