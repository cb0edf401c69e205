/*
 * View model for one extension in a package browser. It is built from the package's latest
 * version. FetchDetailsAsync then stores the fetcher and token, loads the version list and selects
 * the base Id. Each version selection starts a fetch of that version's dependency list, and
 * CanInstall turns true only when the fetch for the still-selected version succeeds. Reset reads
 * the installed state from ExtensionManager, and IsUpToDate compares the selected version with the
 * installed one. FetchDetailsAsync must run before selections do anything, because _fetcher stays
 * null until then.
 */
using App.Serialization;
using App.Views;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System.Threading;
using System.Threading.Tasks;

namespace PackageBrowser {
	internal sealed partial class ExtensionViewModel : LocalizedPackageInfo {
		public ExtensionViewModel(string id, string name, Pellaren.Packages.VersionInfo latest) : base(latest) {
			_id = id;
			_name = name;
			// Without a display name the id is shown once.
			DisplayName ??= id;
		}
		public string PackageId {
			get => _id;
		}
		public string Name {
			get => _name;
		}
		public bool IsIdChanged {
			get => DisplayName != PackageId;
		}
		public System.Collections.Generic.IList<string> Versions {
			get => _versions!;
			private set => _versions = value;
		}
		public string InstallActionText {
			get => LocalizeExtension.Localize(IsUpToDate ? "" : "");
		}
		public bool CanInstall => IsFetchSucceeded;
		public static ExtensionViewModel Create(Pellaren.Packages.PackageInfo info, Pellaren.Packages.PlatformPackageInfo package) {
			// The id comes from the outer PackageInfo, while the name and latest version come from
			// the platform-specific entry.
			var platform = info.Id;
			var latest = package.LatestVersion;
			return new(platform, package.Name, latest);
		}
		public async System.Threading.Tasks.Task<ExtensionViewModel> FetchDetailsAsync(Pellaren.Packages.PackageInfoFetcher fetcher, System.Threading.CancellationToken token) {
			_fetcher = fetcher;
			_fetcherToken = token;
			var package = await fetcher.FetchPlatformPackageInfoAsync(PackageId, Name, token).ConfigureAwait(true);
			Versions = package.Versions;
			// SelectedVersion starts null, so this assignment normally raises
			// OnSelectedVersionChanged, which now sees _fetcher set and starts the first version
			// fetch.
			SelectedVersion = Id;
			return this;
		}
		public void Reset() {
			Pellaren.EEW.Extensions.ExtensionInfo? mostRelevant;
			if (Components.ExtensionManager.Instance.TryGetEntry(PackageId, out var data) && (mostRelevant = data.RequestedExtension) != null) {
				IsInstalled = true;
				InstalledVersion = mostRelevant.Version;
				// Example: base Id "1.2.0" and installed 1.1.0 give true, so the status message
				// takes the changed branch.
				IsSelectionChanged = Id != mostRelevant.Version?.ToString();
				StatusMessage = LocalizeExtension.Localize(IsSelectionChanged ? "" : "");
			}
			else {
				IsInstalled = false;
				InstalledVersion = null;
				IsSelectionChanged = false;
				StatusMessage = null;
			}
		}
		private void UpdateIsUpToDate() {
			// Uses System.Version equality, so "2.0" and an installed 2.0.0 are not equal (the
			// build part is -1 against 0). An unparsable or null selection counts as not up to
			// date.
			if (System.Version.TryParse(SelectedVersion, out var version))
				IsUpToDate = version == InstalledVersion;
			else
				IsUpToDate = false;
		}
		[ObservableProperty]
		private bool _isInstalled;
		[ObservableProperty]
		private System.Version? _installedVersion;
		[ObservableProperty]
		private bool _isSelectionChanged;
		[ObservableProperty]
		private string? _statusMessage;
		partial void OnInstalledVersionChanged(System.Version? value) {
			UpdateIsUpToDate();
		}
		private readonly string _name;
		private readonly string _id;
		[ObservableProperty]
		[NotifyPropertyChangedFor("CanInstall", "InstallActionText")]
		private bool _isUpToDate;
		[ObservableProperty]
		private DeferredResult<DependencyListViewModel>? _versionFetchTask;
		private Pellaren.Packages.PackageInfoFetcher? _fetcher;
		private System.Threading.CancellationToken _fetcherToken;
		private System.Collections.Generic.IList<string>? _versions;
		[ObservableProperty]
		private string? _selectedVersion;
		[ObservableProperty]
		[NotifyPropertyChangedFor("CanInstall")]
		private bool _isFetchSucceeded;
		partial void OnSelectedVersionChanged(string? value) {
			// Cleared first so CanInstall stays false until the new selection's fetch completes.
			IsFetchSucceeded = false;
			if (value == null || _fetcher == null) {
				return;
			}
			UpdateIsUpToDate();
			// Each new selection starts its own fetch. The earlier fetch is not cancelled, but only
			// the fetch of the version still selected sets IsFetchSucceeded.
			var vft = FetchVersionInfoAsync(_fetcher, value, _fetcherToken);
			// Runs on the captured synchronization context so the property change is raised there.
			vft.ContinueWith(t => {
				if (SelectedVersion == value) IsFetchSucceeded = t.IsCompletedSuccessfully;
			}, _fetcherToken, TaskContinuationOptions.None, TaskScheduler.FromCurrentSynchronizationContext());
			VersionFetchTask = new DeferredResult<DependencyListViewModel>(vft);
		}
		private async Task<DependencyListViewModel> FetchVersionInfoAsync(Pellaren.Packages.PackageInfoFetcher fetcher, string version, System.Threading.CancellationToken token) {
			return new DependencyListViewModel(await fetcher.FetchVersionInfoAsync(PackageId, Name, version, token).ConfigureAwait(true));
		}
		[RelayCommand]
		public async Task InstallAsync() {
			// Does nothing if no version fetch was ever started.
			if (VersionFetchTask is not { } fetchTask || _fetcher == null)
				return;
			// Waits for the selected version's fetch, and rethrows its failure if it failed. The
			// panel is disposed once the dialog returns.
			var resp = await fetchTask.Task.WaitAsync(_fetcherToken).ConfigureAwait(true);
			using DownloadPanel info = new(_fetcher, PackageId, resp.Version);
			await DialogHostService.ShowDialog(info).ConfigureAwait(true);
		}
	}
}
