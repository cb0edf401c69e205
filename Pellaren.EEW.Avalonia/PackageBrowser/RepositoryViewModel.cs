/*
 * Loads the package list for the selected repository, keeping only packages built for the running
 * platform, and filters and refreshes it for the view. Choosing a repository replaces the fetcher
 * and calls Refresh, which wraps a new fetch in FetchTask. Later work, such as extension changes
 * or a new filter index, is chained onto whatever FetchTask is current and runs on the UI
 * scheduler. One cancellation source is shared by fetches and continuations, and Dispose cancels
 * it.
 */
using App.Serialization;
using App.Views;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Components;
using Pellaren.Packages;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace PackageBrowser {
	internal sealed partial class RepositoryViewModel : ViewModelBase, IItemListView, IDisposable {
		public string Title => LocalizeExtension.Localize("<unreadable>");
		public RepositoryViewModel() {
			m_repositories = [
				new Uri("https://packages.example/eew/installer/PackageList.json"),
				new Uri("https://packages.example/eew/canary/installer/PackageList.json")
			];
			// The setter runs OnSelectedRepositoryChanged, which builds the fetcher and starts the
			// first fetch, so m_repositories must be filled and nonempty before this line.
			SelectedRepository = Repositories[0];
			ExtensionManager.Instance.Changed += OnExtensionsChanged;
		}

		public void Dispose() {
			ExtensionManager.Instance.Changed -= OnExtensionsChanged;
			m_fetcher?.Dispose();
			// Cancelling the shared token stops any running fetch and keeps queued continuations
			// from running.
			m_cts.Cancel();
			m_cts.Dispose();
		}
		void OnExtensionsChanged(object sender, EventArgs e) {
			// If a fetch is still in progress, the update waits for it. A fetch that faults or is
			// cancelled skips the update.
			FetchTask.Task.ContinueWith(UpdatePackages, m_cts.Token, TaskContinuationOptions.OnlyOnRanToCompletion, m_ui);
		}
		void UpdatePackages(Task<PackageListViewModel> t) {
			var list = t.Result;
			// FetchPackagesAsync yields null when no fetcher exists yet.
			if (list == null) return;
			list.RefreshAll();
			// For example, if two packages are marked for install and one for removal, the count
			// becomes 3.
			ChangedPackageCount = list.AllPackages.Count(p => p.IsSelectionChanged);
			ApplyFilter(list);
		}

		[ObservableProperty]
		int m_filterIndex;
		partial void OnFilterIndexChanged(int value) {
			FetchTask.Task.ContinueWith(
				t => ApplyFilter(t.Result),
				m_cts.Token,
				TaskContinuationOptions.OnlyOnRanToCompletion,
				m_ui
			);
		}
		[ObservableProperty]
		ObservableCollection<Uri> m_repositories;
		readonly CancellationTokenSource m_cts = new();
		// Continuations set bound properties, so they run on the context that made this page.
		readonly TaskScheduler m_ui = TaskScheduler.FromCurrentSynchronizationContext();
		PackageInfoFetcher m_fetcher;
		[ObservableProperty]
		Uri m_selectedRepository;
		partial void OnSelectedRepositoryChanged(Uri value) {
			m_fetcher?.Dispose();
			// PELLAREN_PACKAGE_REPOSITORY points every repository at another server (e.g. the local stand-in).
			m_fetcher = new PackageInfoFetcher(Environment.GetEnvironmentVariable("PELLAREN_PACKAGE_REPOSITORY") is { Length: > 0 } repo ? new Uri(repo) : value, LocalPackageRepository.Instance) {
				UserAgent = Core.MainCodedata.AppPackageName
			};
			Refresh();
		}
		[RelayCommand]
		public void Refresh() {
			IsLoading = true;
			ChangedPackageCount = 0;
			m_fetcher?.ClearCache();
			FetchTask = new DeferredResult<PackageListViewModel>(FetchPackagesAsync());
			// With no continuation options, this also runs after a failed fetch, so IsLoading
			// still returns to false.
			FetchTask.Task.ContinueWith(
				OnFetchCompleted,
				m_cts.Token,
				TaskContinuationOptions.None,
				m_ui
			);
		}
		void OnFetchCompleted(Task<PackageListViewModel> t) {
			IsLoading = false;
			UpdatePackages(t);
		}
		async Task<PackageListViewModel> FetchPackagesAsync() {
			if (m_fetcher == null) return null;
			// Awaiting with ConfigureAwait(true) resumes on the captured context, so the list view
			// model is built there.
			var packageInfo = await m_fetcher.FetchPackageInfoCollectionAsync(m_cts.Token).ConfigureAwait(true);
			// Ordinal ordering compares character codes, so "Zeta" sorts before "alpha".
			var packages = Convert(packageInfo).OrderBy(p => p.PackageId, StringComparer.Ordinal);
			return new PackageListViewModel(packages, m_fetcher, m_cts.Token);
		}
		static IEnumerable<ExtensionViewModel> Convert(PackageInfoCollection packageInfo) {
			foreach (var p in packageInfo) {
				// Packages with no entry for the running platform are dropped from the list.
				if (p.Platforms.TryGetValue(Core.MainCodedata.Runtime.Platform, out var platform)) {
					yield return ExtensionViewModel.Create(p, platform);
				}
			}
		}
		void ApplyFilter(PackageListViewModel list) {
			if (list == null) return;
			Func<ExtensionViewModel, bool> filter;
			// 1 shows installed packages, 2 shows changed packages, and any other value shows
			// all.
			if (FilterIndex == 1) filter = p => p.IsInstalled;
			else if (FilterIndex == 2) filter = p => p.IsSelectionChanged;
			else filter = p => true;
			list.Filter(filter);
		}

		[ObservableProperty]
		DeferredResult<PackageListViewModel> m_fetchTask;

		[ObservableProperty]
		bool m_isLoading;
		[ObservableProperty]
		int m_changedPackageCount;
	}
}
