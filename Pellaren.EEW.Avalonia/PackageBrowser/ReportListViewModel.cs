/*
 * Keeps a list of report view models, one per report model, and registers each item in
 * FeatureIndexer.Instance inside its own one-item result set. AddReport and RemoveReport keep the
 * list, the dictionary and the indexer in step. Selecting an item raises ItemChanged and
 * subscribes to that item's Changed event, which clears the selection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using CommunityToolkit.Mvvm.ComponentModel;

namespace PackageBrowser
{
	[SuppressMessage("Performance", "CA1812")]
	internal sealed partial class ReportListViewModel : ViewModelBase
	{
		public ICollection<ReportItemViewModel> Reports => m_reports;
		private readonly ObservableCollection<ReportItemViewModel> m_reports = [];

		/// <summary>
		/// Holds per model what RemoveReport must undo: the list item and the indexed result set.
		/// </summary>
		private readonly Dictionary<Pellaren.EEW.Report.ReportModel, (ReportItemViewModel, ResultSet)> m_entries = [];

		[ObservableProperty]
		private ReportItemViewModel? m_selectedReport;
		partial void OnSelectedReportChanged(ReportItemViewModel? oldValue, ReportItemViewModel? newValue)
		{
			if (oldValue != null)
				oldValue.Changed -= OnSelectedReportItemChanged;
			ItemChanged?.Invoke(this, oldValue, newValue);
			if (newValue != null)
				newValue.Changed += OnSelectedReportItemChanged;
		}
		
		public event ValueChangedHandler<ReportItemViewModel?>? ItemChanged;

		private void OnSelectedReportItemChanged(object? sender, EventArgs e)
		{
			// This re-enters OnSelectedReportChanged, which unsubscribes the item and raises
			// ItemChanged with a null new value.
			SelectedReport = null;
		}

		public void AddReport(Pellaren.EEW.Report.ReportModel model)
		{
			// A repeated model is ignored, so each model gets at most one item and one result set.
			if (m_entries.ContainsKey(model)) return;
			var item = new ReportItemViewModel(model);
			m_reports.Add(item);
			var resultSet = new ResultSet(325545896 + ResourceValues.TableValue624);
			resultSet.SetItems([item]);
			FeatureIndexer.Instance.AddNode(resultSet);
			m_entries.Add(model, (item, resultSet));
		}
		public void RemoveReport(Pellaren.EEW.Report.ReportModel model)
		{
			// Unknown models are ignored.
			if (!m_entries.TryGetValue(model, out var entry)) return;
			m_reports.Remove(entry.Item1);
			FeatureIndexer.Instance.RemoveNode(entry.Item2);
			m_entries.Remove(model);
		}
	}
}
