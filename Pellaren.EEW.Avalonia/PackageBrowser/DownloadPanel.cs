/*
 * Downloads one package version on a background task and, on success, passes the downloaded files
 * to an extension selection dialog. The constructor starts the download at once. Its completion is
 * posted to the UI thread, which then either installs or fills ErrorMessage. One cancellation
 * token source is shared by the download, its continuation, CancelCommand and Dispose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using App.Serialization;
using Avalonia.Threading;
using Components;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Pellaren.EEW;
using Pellaren.Packages;

namespace PackageBrowser {
	internal sealed partial class DownloadPanel : ViewModelBase, IDisposable {
		readonly PackageDownloadTask m_task;

		[ObservableProperty]
		bool m_isDownloading;
		[ObservableProperty]
		bool m_isFinished;
		[ObservableProperty]
		IReadOnlyCollection<DownloadTask> m_downloadTasks;
		[ObservableProperty]
		string m_errorMessage;

		RelayCommand m_cancelCommand;
		public IRelayCommand CancelCommand => m_cancelCommand ??= new RelayCommand(CancelDownload);

		readonly CancellationTokenSource m_cancellationTokenSource = new CancellationTokenSource();

		public DownloadPanel(PackageInfoFetcher fetcher, string name, VersionInfo version) {
			m_task = fetcher.CreatePackageDownloadTask(name, version);
			DownloadTasks = m_task.Tasks;
			StartDownload();
		}

		public void Dispose() {
			m_cancellationTokenSource.Cancel();
			m_cancellationTokenSource.Dispose();
		}

		private void StartDownload() {
			IsDownloading = true;
			IsFinished = false;
			ErrorMessage = null;
			// The continuation takes the same token, so after a cancel it never runs and no
			// completion handling happens.
			Task.Run(() => m_task.StartAsync(m_cancellationTokenSource.Token), m_cancellationTokenSource.Token).ContinueWith(OnDownloadCompleted, m_cancellationTokenSource.Token, TaskContinuationOptions.None, TaskScheduler.Current);
		}

		private async Task FinishDownloadAsync(Task t) {
			IsDownloading = false;
			// Faulted or cancelled downloads fall through to the error branch.
			if (t.IsCompletedSuccessfully) {
				await InstallAsync().ConfigureAwait(true);
				return;
			}
			IsFinished = true;
			// Only PackageNotResolvedException is mapped to a localized text, with Package and
			// Version as format arguments {0} and {1}; other exceptions get null from the mapper.
			ErrorMessage = t.Exception?.BuildMessage(ae => {
				if (ae is not PackageNotResolvedException re) return null;
				return string.Format(SharedCultures.CurrentCulture,
					LocalizeExtension.Localize(re.Reason switch {
						PackageNotResolvedReason.Invalid => "PackageDownloadDialog_DownloadFailed_Invalid",
						PackageNotResolvedReason.NoVersion => "PackageDownloadDialog_DownloadFailed_NoVersion",
						_ => "PackageDownloadDialog_DownloadFailed",
					}),
					re.Package, re.Version
				);
			});
		}

		private async Task InstallAsync() {
			DialogHostService.CloseDialog();
			var storageProvider = MainApplication.Instance.StorageProvider;
			if (storageProvider == null) return;
			var files = await Task.WhenAll(DownloadTasks.Select(task => storageProvider.TryGetFileFromPathAsync(new Uri(task.DownloadFilePath)))).ConfigureAwait(true);
			// EnsureNonNull throws when a download path yields no file, but only once the sequence
			// is enumerated.
			using var filter = new ExtensionFilter(EnsureNonNull(files), ExtensionManager.Instance.Entries);
			var result = await DialogHostService.ShowDialog(filter).ConfigureAwait(true);
			// The downloaded files are deleted whatever the filter dialog returns.
			foreach (var task in DownloadTasks) task.DeleteDownloadedFile();
			if (result is ICollection<ExtensionSelection>) {
				await DialogHostService.ShowDialog(new ExtensionLoadViewModel()).ConfigureAwait(true);
			}
		}

		[RelayCommand]
		public void Restart() {
			StartDownload();
		}

		public void CancelDownload() {
			m_cancellationTokenSource.Cancel();
			DialogHostService.CloseDialog();
		}

		/// <summary>
		/// Yields lazily, so the ArgumentException surfaces during enumeration, not at the call.
		/// </summary>
		static IEnumerable<T> EnsureNonNull<T>(IEnumerable<T> s) {
			foreach (var v in s) if (v == null) throw new ArgumentException(null, nameof(s)); else yield return v;
		}

		private void OnDownloadCompleted(Task t) {
			// Posted to the UI thread because the observable properties and dialogs are changed
			// from there.
			Dispatcher.UIThread.Post(async () => await FinishDownloadAsync(t).ConfigureAwait(false));
		}
	}
}
