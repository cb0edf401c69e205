/*
 * Keeps a list of SourceWorkerViewModel entries in step with SourceHost.Current.Workers,
 * rebuilding the whole list on every change notification.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using App.Serialization;
using CommunityToolkit.Mvvm.ComponentModel;
using Pellaren.EEW;

namespace PackageBrowser {
	internal sealed partial class SourceWorkerListViewModel : ViewModelBase, IItemListView {
		public string Title => LocalizeExtension.Localize("S.IWnd.Tools.Help.Tooltip");
		private readonly ObservableCollection<SourceWorkerViewModel> _items = [];
		public ObservableCollection<SourceWorkerViewModel> Items { get { return _items; } }

		[ObservableProperty]
		private bool _IsExpanded;

		public SourceWorkerListViewModel() {
			// Subscribes only if the worker set exists now; otherwise this event never triggers a
			// rebuild and the list keeps whatever the first Refresh built.
			if (SourceHost.Current.Workers is { } workers) workers.WorkersChanged += OnSourcesChanged;
			Refresh();
		}

		private void OnSourcesChanged(object sender, NotifyCollectionChangedEventArgs e) {
			// Workers are added from whichever thread builds them; Items is bound on the UI thread.
			Avalonia.Threading.Dispatcher.UIThread.Post(Refresh);
		}
		/// <summary>
		/// Disposes the old entries before clearing, then adds one entry per worker key/value pair;
		/// a null worker set leaves Items empty.
		/// </summary>
		private void Refresh() {
			foreach (var item in Items) {
				item.Dispose();
			}
			Items.Clear();
			var workers = SourceHost.Current.Workers;
			if (workers == null) return;
			foreach (var pair in workers.GetWorkers()) {
				Items.Add(new SourceWorkerViewModel(pair.Key, pair.Value));
			}
		}
	}
}
