/*
 * Turns a group of report trackers into a browser page. LoadReports walks the trackers in reverse
 * order and keeps one cached card per tracker. It sorts each card into Reports or Alerts, then
 * merges the visible reports into one severity, location, predicate, time and property list for
 * SetItem. A ResultSet is filled with the first item of each card in Reports and registered with
 * FeatureIndexer.Instance while the page is active. UpdateResultSet refreshes it after every
 * reload.
 */
using App.Serialization;
using CommunityToolkit.Mvvm.ComponentModel;
using Pellaren.EEW;
using Pellaren.EEW.Report;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace PackageBrowser {
	sealed partial class Host : Document, IItemListView
	{
		public override string Header => LocalizeExtension.Localize(StringLookup.Decoder<StringLookup.DefaultKey>.GetString(ChunkGroupA.GroupAChunk4, 1598, 11, 170, 395324673));

		[ObservableProperty]
		ReportCardViewModel? selectedReport;

		[ObservableProperty]
		bool isBusy;

		public ObservableCollection<ReportCardViewModel> Reports { get; init; }

		public ObservableCollection<ReportCardViewModel> Alerts { get; init; }

		/// <summary>
		/// Keyed by tracker so that later LoadReports calls reload the same card instead of
		/// creating a new one; entries are never removed here.
		/// </summary>
		readonly Dictionary<ReportCore.IReportTracker, ReportCardViewModel> _ReportCards;

		ResultSet? _resultSet;

		public Host() {
			Reports = [];
			Alerts = [];
			_ReportCards = [];
		}
		public Host(Pellaren.EEW.App.ReportGroup trackers): this() {
			LoadReports(trackers);
		}
		public void LoadReports(Pellaren.EEW.App.ReportGroup trackers) {
			List<ReportModel> reports = [];
			lock (trackers) {
				Reports.Clear();
				Alerts.Clear();
				// Collects the unit keys of reports already walked. Because the walk is reversed,
				// a report is hidden when each of its keys is covered by a report later in the
				// group.
				HashSet<IReportUnitKey> coveredKeys = [];
				foreach (ReportCore.IReportTracker tracker in ((IEnumerable<ReportCore.IReportTracker>)trackers).Reverse()) {
					ReportModel rep = tracker.GetReport();
					if (!_ReportCards.TryGetValue(tracker, out ReportCardViewModel? card))
						_ReportCards.Add(tracker, card = new ReportCardViewModel());
					card.LoadReport(tracker);
					bool hidden;
					if (tracker.IsHidden()) {
						hidden = true;
					}
					else {
						// Every non-hidden tracker feeds the summary, even one that lands in
						// Alerts below for being expired or covered.
						reports.Add(rep);
						// A report with no unit keys is never treated as covered, because of the
						// Count check.
						if (rep.InvalidatedTime is DateTimeOffset invalidatedTime && DateTimeOffset.Now >= invalidatedTime)
							hidden = true;
						else
							hidden = rep.UnitKeys.Count > 0 && rep.UnitKeys.All(unitKey => coveredKeys.Any(unitKey.IsCoveredBy));
					}
					if (hidden)
						Alerts.Add(card);
					else
						Reports.Add(card);
					// Keys are added only after the check, so a report never covers itself; keys
					// of hidden trackers still cover the trackers walked after them.
					foreach (IReportUnitKey unitKey in rep.UnitKeys)
						coveredKeys.Add(unitKey);
				}
				UpdateResultSet();
				// True whenever at least one card went to Alerts.
				IsBusy = Alerts.Count > 0;
			}

			// The most location-specific report supplies location and predicate. Time comes from
			// it if it has one; otherwise from the last summary report that has a time.
			ReportModel? primary = reports.MaxBy(r => r.LocationSpecificity);
			ReportModel? timed = primary != null && primary.Time.HasValue ? primary : reports.LastOrDefault(r => r.Time.HasValue);

			// Keeps, for each property type, the one property that PropertyAccuracyComparer orders
			// first across all reports.
			ReportProperty[] properties = reports
				.SelectMany(r => r.Properties)
				.GroupBy(p => ((TaggedProperty)p).Type)
				.Select(g => g.OrderBy(p => p, ReportCore.PropertyAccuracyComparer.Create()).First())
				.ToArray();

			int minimumAccuracy;
			// The accuracy cutoff depends on whether the smallest AccuracyOrder reaches a
			// StringLookup threshold; with no properties a separate value is used.
			if (properties.Length != 0)
				minimumAccuracy = properties.Min(p => p.AccuracyOrder) >= StringLookup.Decoder<StringLookup.DefaultKey>.GetInt32(ChunkGroupA.GroupAChunk4, 1616, 204, -1227483648)
					? StringLookup.Decoder<StringLookup.DefaultKey>.GetInt32(ChunkGroupA.GroupAChunk4, 1624, 163, 560161893)
					: StringLookup.Decoder<StringLookup.DefaultKey>.GetInt32(ChunkGroupA.GroupAChunk4, 1620, 204, -1227483648);
			else
				minimumAccuracy = StringLookup.Decoder<StringLookup.DefaultKey>.GetInt32(ChunkGroupA.GroupAChunk4, 1612, 163, 560161893);

			// Drops properties at or above the cutoff or rejected by the display comparer. The
			// first one left gives the severity and is passed apart from the rest.
			properties = properties
				.OrderBy(p => p, ReportCore.PropertyDisplayComparer.Create())
				.Where(p => p.AccuracyOrder < minimumAccuracy && ReportCore.PropertyDisplayComparer.Create().Accepts(p))
				.ToArray();

			ReportProperty? first = properties.FirstOrDefault();
			float severity = first != null ? first.Severity : StringLookup.Decoder<StringLookup.DefaultKey>.GetSingle(ChunkGroupA.GroupAChunk4, 1628, 55, -421040216);
			Localized<string>? location = primary != null ? new Localized<string>(primary.Location, primary.Culture) : null;
			Localized<string>? predicate = primary != null ? new Localized<string>(primary.Predicate, primary.Culture) : null;
			Localized<DateTimeOffset?>? time = timed != null ? new Localized<DateTimeOffset?>(timed.Time, timed.Culture) : null;
			TimeZoneInfo? timeZone = timed?.TimeZone;
			SetItem(severity, location, predicate, time, timeZone, properties.FirstOrDefault(), properties.Skip(1));
		}

		public void ClearSelection() {
			SelectedReport = null;
			// Unregisters the result set and drops it, so UpdateResultSet does nothing until Reset
			// creates a new one.
			if (_resultSet != null) {
				FeatureIndexer.Instance.RemoveNode(_resultSet);
				_resultSet = null;
			}
		}

		public void Reset() {
			_resultSet = new ResultSet(StringLookup.Decoder<StringLookup.DefaultKey>.GetInt32(ChunkGroupA.GroupAChunk4, 1632, 221, -1617221424));
			UpdateResultSet();
			FeatureIndexer.Instance.AddNode(_resultSet);
		}

		public void Shutdown() {
			SelectedReport = null;
			if (_resultSet != null)
				FeatureIndexer.Instance.AddNode(_resultSet);
		}

		public void Initialize() {
			if (_resultSet != null)
				FeatureIndexer.Instance.RemoveNode(_resultSet);
		}

		public void OnEnter() => Reset();
		public void OnLeave() => Initialize();
		public void OnBackEnter() => Shutdown();
		public void OnBackLeave() => ClearSelection();

		void UpdateResultSet() {
			if (_resultSet == null) return;
			// Expects each card in Reports to have at least one item.
			_resultSet.SetItems(Reports.Select(r => r.Items[0]));
		}

		/// <summary>
		/// Unloads only the card being deselected; the newly selected card is not loaded here.
		/// </summary>
		partial void OnSelectedReportChanged(ReportCardViewModel? oldValue, ReportCardViewModel? newValue) {
			oldValue?.Unload();
		}
	}
}
