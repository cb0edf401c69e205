/*
 * View models for a report list card and its items. Each one registers a ResultSet with
 * FeatureIndexer while shown and removes it on leaving. The card's set holds only its selected
 * item at order 0, and an item's set holds the item itself at order 1. Changing the selection
 * refills the card's set and replaces ParentItem with a clone.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Threading.Tasks;
using App.Serialization;
using Avalonia.Controls.Documents;
using CommunityToolkit.Mvvm.ComponentModel;
using Pellaren.EEW;
using Pellaren.EEW.App;
using Pellaren.EEW.Features;
using Pellaren.EEW.Report;
using SkiaSharp;

namespace PackageBrowser;

/// <summary>
/// Pairs an ordering key with a read-only snapshot of items, and Items stays null until the first
/// SetItems.
/// </summary>
sealed class ResultSet {
	readonly int _order;
	public ResultSet(int order) {
		_order = order;
	}
	public int Order => _order;
	public IEnumerable<ReportItemViewModel> Items { get; private set; }
	public event ValueChangedHandler<IEnumerable<ReportItemViewModel>> Changed;
	public void SetItems(IEnumerable<ReportItemViewModel> items) {
		var oldItems = Items;
		List<ReportItemViewModel> list = [];
		// Copying into a new list means later changes to the caller's sequence don't reach Items.
		list.AddRange(items);
		Items = list.AsReadOnly();
		// Changed receives the previous snapshot, which is null on the first call, and the
		// caller's original sequence rather than the copy.
		Changed?.Invoke(this, oldItems, items);
	}
	public SortedSet<int> SortedIndices { get; } = [];
	public SKRect? Bounds { get; set; }
}

sealed partial class ResultSetComparer : IComparer<ResultSet> {
	public static readonly ResultSetComparer Instance = new();
	/// <summary>
	/// A null set compares as order 0, so it ties with the card's list set.
	/// </summary>
	public int Compare(ResultSet? x, ResultSet? y) => (x?.Order ?? 0).CompareTo(y?.Order ?? 0);
}

sealed partial class ReportCardViewModel : ReportViewModelBase, IItemListView {
	const int ListResultSetOrder = 0;
	[ObservableProperty]
	ReportItemViewModel _selectedItem;
	[ObservableProperty]
	ReportItemViewModel _parentItem;
	[ObservableProperty]
	bool _selectedFeatureMissing;
	[ObservableProperty]
	bool _isReady;
	ResultSet _resultSet;
	public override string Header => LocalizeExtension.Localize("ReportList");
	public ObservableCollection<ReportItemViewModel> Items => _collection;
	readonly ObservableCollection<ReportItemViewModel> _collection = [];
	readonly Dictionary<ReportModel, ReportItemViewModel> _itemsByReport = [];
	public ReportCardViewModel() { }
	public ReportCardViewModel(ReportCore.IReportTracker tracker) {
		LoadReport(tracker);
	}
	public void LoadReport(ReportCore.IReportTracker tracker) {
		// The tracker stays locked across GetLatest, Count and the enumeration, so code locking
		// the same tracker can't change it mid-load.
		lock (tracker) {
			ReportModel latest = tracker.GetLatest();
			// The revision caption is left out only when the latest report's revision can't be
			// displayed and the group holds no more than one report.
			UpdateFromReport(latest, !IsRevisionDisplayable(latest.RevisionKey) && tracker.Count <= 1);

			Items.Clear();
			// Inserting at the front reverses tracker order: a tracker yielding A, B, C gives
			// Items C, B, A. Cached view models are reused on reload instead of converting the
			// feature again.
			foreach (ReportModel report in tracker) {
				ReportItemViewModel item;
				if (!_itemsByReport.TryGetValue(report, out item))
					_itemsByReport.Add(report, item = new(report));
				Items.Insert(0, item);
			}
			SelectedItem = Items[0];
			SelectedFeatureMissing = SelectedItem.IsFeatureMissing;
		}
	}
	public void Unload() {
		// Clearing the selection runs OnSelectedItemChanged, which nulls ParentItem and empties a
		// still-attached set before it is removed.
		SelectedItem = null;
		if (_resultSet == null) return;
		FeatureIndexer.Instance.RemoveNode(_resultSet);
		_resultSet = null;
	}
	public void Attach() {
		// The set does not exist yet when the selection is assigned, so it is filled explicitly
		// before being added to the indexer.
		SelectedItem = Items[0];
		_resultSet = new ResultSet(ListResultSetOrder);
		_UpdateResultSet();
		FeatureIndexer.Instance.AddNode(_resultSet);
	}
	public void OnEnter() => Attach();
	public void OnBackLeave() => Unload();
	void _UpdateResultSet() {
		if (_resultSet == null) return;
		IEnumerable<ReportItemViewModel> items = SelectedItem != null
			? [SelectedItem]
			: Array.Empty<ReportItemViewModel>();
		_resultSet.SetItems(items);
	}
	partial void OnSelectedItemChanged(ReportItemViewModel oldValue, ReportItemViewModel newValue) {
		// A clone keeps the parent display from sharing rich-text inline objects with the selected
		// item.
		ParentItem = newValue?.Clone();
		_UpdateResultSet();
	}
}

sealed partial class ReportItemViewModel : ReportViewModelBase, IItemListView {
	const int ItemResultSetOrder = 1;
	internal Feature feature;
	[ObservableProperty]
	bool _isSelected;
	EventHandler _changed;
	ResultSet _resultSet;
	public override string Header => LocalizeExtension.Localize("ReportItem");
	/// <summary>
	/// Each read starts a new load, and when there is no feature the task itself is null.
	/// </summary>
	public Task<FeatureViewModel> FeatureLoad => _LoadFeature();
	Task<FeatureViewModel> _LoadFeature() {
		if (feature == null) return null;
		return FeatureViewModel.CreateFeatureAsync(feature, _culture, null);
	}
	public bool IsFeatureMissing => feature == null;
	readonly CultureInfo _culture = CultureInfo.InvariantCulture;
	public ReportItemViewModel() { }
	public ReportItemViewModel(ReportModel model) {
		var culture = SharedCultures.CurrentUICulture;
		feature = FeatureTypeConverter.Instance.ConvertToFeature(model, ref culture);
		UpdateFromReport(model);
	}
	public ReportItemViewModel Clone() {
		// MemberwiseClone shares every field, including feature, _changed and _resultSet. Only the
		// rich text is replaced: spans and the tagged property are copied without inlines, and a
		// fresh inline collection is rebuilt from them.
		var clone = (ReportItemViewModel)MemberwiseClone();
		if (TaggedProperty != null) clone.TaggedProperty = TaggedProperty.CloneWithoutInlines();
		ObservableCollection<RichTextSpan> spans = [];
		foreach (var span in Entries)
			spans.Add(span.CloneWithoutInlines());
		clone.Entries = spans;
		clone.Inlines = new InlineCollection();
		clone.RebuildInlines();
		return clone;
	}
	public event EventHandler Changed {
		add => _changed += value;
		remove => _changed -= value;
	}
	/// <summary>
	/// RaiseChanged is also the leave handler, so leaving raises Changed first and then detaches
	/// any registered set.
	/// </summary>
	public void RaiseChanged() {
		_changed?.Invoke(this, EventArgs.Empty);
		if (_resultSet == null) return;
		FeatureIndexer.Instance.RemoveNode(_resultSet);
		_resultSet = null;
	}
	public void OnEnter() => Attach();
	public void OnBackLeave() => RaiseChanged();
	public void Attach() {
		// The item's set sorts after the card's order-0 set under ResultSetComparer.
		_resultSet = new ResultSet(ItemResultSetOrder);
		_resultSet.SetItems([this]);
		FeatureIndexer.Instance.AddNode(_resultSet);
	}
}
