using System.Collections.ObjectModel;
using System.Collections.Specialized;
using App.Serialization;
using CommunityToolkit.Mvvm.ComponentModel;
using Pellaren.EEW;

namespace PackageBrowser {
	internal sealed partial class ItemListViewModel : ViewModelBase, IItemListView {
		public string Title => LocalizeExtension.Localize("S.IWnd.Tools.Help.Tooltip");
		private readonly ObservableCollection<Item> _items = [];
		public ObservableCollection<Item> Items { get { return _items; } }

		[ObservableProperty]
		private bool _IsExpanded;

		public ItemListViewModel() {
			if (SourceHost.Current.Workers is { } workers) workers.WorkersChanged += OnSourcesChanged;
			Refresh();
		}

		private void OnSourcesChanged(object sender, NotifyCollectionChangedEventArgs e) {
			// Workers are added from whichever thread builds them; Items is bound on the UI thread.
			Avalonia.Threading.Dispatcher.UIThread.Post(Refresh);
		}
		private void Refresh() {
			// Old items are disposed before the list is cleared, since clearing drops the only
			// references to them.
			foreach (var item in Items) {
				item.Dispose();
			}
			Items.Clear();
			var workers = SourceHost.Current.Workers;
			// With no worker host, the list stays empty rather than keeping stale items.
			if (workers == null) return;
			foreach (var pair in workers.GetWorkers()) {
				Items.Add(new Item(pair.Key, pair.Value));
			}
		}
	}
}
