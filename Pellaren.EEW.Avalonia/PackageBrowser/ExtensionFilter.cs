/*
 * Imports extension packages picked by the user on a background task: zip archives, folders, or a
 * .dll that stands for the folder holding it. The constructor starts every import at once. Each
 * import finds its single ext_*.dll, resolves its info and rejects duplicates, then posts an entry
 * to Entries; failures go to Errors. Apply copies each entry's folder into a staging or install
 * folder, while Cancel stops pending imports and waits for them. Both then call Dispose, which
 * deletes the extracted temporary folders.
 */
using App.Serialization;
using Avalonia.Platform.Storage;
using Avalonia.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Components;
using Pellaren.EEW.Extensions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace PackageBrowser
{
	internal sealed partial class ExtensionFilter : ViewModelBase, IDisposable
	{
		/// <summary>
		/// Current extensions keyed by assembly name, used to find the one an imported package
		/// would replace.
		/// </summary>
		private readonly Dictionary<string, Components.ExtensionViewModel> _extensions;
		/// <summary>
		/// Infos imported so far in this dialog, compared with ExtensionInfoComparer.Default and
		/// locked because imports run concurrently.
		/// </summary>
		private readonly HashSet<ExtensionInfo> _loadedInfos;

		[ObservableProperty]
		private bool _isLoading;

		public ObservableCollection<ExtensionSelection> Entries => _entries;
		private readonly ObservableCollection<ExtensionSelection> _entries;
		public ObservableCollection<StringPair> Errors => _errors;
		private readonly ObservableCollection<StringPair> _errors;
		public ObservableCollection<string> Messages => _messages;
		private readonly ObservableCollection<string> _messages;

		private readonly Task _importTask;
		private readonly CancellationTokenSource _cancellation;
		private bool _disposed;

		public ExtensionFilter(IEnumerable<IStorageItem> items, IEnumerable<Components.ExtensionViewModel> current)
		{
			_entries = [];
			_errors = [];
			_messages = [];
			_loadedInfos = new(ExtensionInfoComparer.Default);
			_cancellation = new();
			// ToDictionary throws if two current extensions share an assembly name.
			_extensions = current.ToDictionary(e => e.EffectiveExtension.AssemblyName);
			IsLoading = true;
			var token = _cancellation.Token;
			// Runs off the UI context and never faults (each failure is listed in Errors and
			// observed here), so Cancel can wait for it.
			_importTask = Task.Run(() => Task.WhenAll(items.Select(i => ImportItem(i, token))))
				.ContinueWith(t => { _ = t.Exception; Dispatcher.UIThread.Post(() => IsLoading = false); }, TaskScheduler.Default);
		}

		[RelayCommand]
		public void Apply()
		{
			foreach (var v in Entries)
			{
				bool hasCurrent = ExtensionManager.Instance.GetEntry(v).CurrentExtension != null;
				var sourcePath = ExtensionManager.GetStagingPath(v.Imported);
				string targetPath;
				// With a current extension the copy goes to the staging path; otherwise any stale
				// staging folder is removed and the copy goes straight to the install path.
				if (hasCurrent) targetPath = sourcePath;
				else
				{
					if (Directory.Exists(sourcePath)) Directory.Delete(sourcePath, true);
					targetPath = ExtensionManager.GetInstallPath(v.Imported);
				}
				// Clearing the target first keeps files from an earlier copy from mixing with the
				// new ones.
				if (Directory.Exists(targetPath)) Directory.Delete(targetPath, true);
				DirectoryCopier.CopyDirectoryRecursive(v.FolderPath, targetPath, true);
			}
			ExtensionManager.Instance.NotifyChanged();
			DialogHostService.CloseDialogWithResult(Entries);
			// Dispose runs only after all copies, so deleting temporary folders cannot remove a
			// source still being copied.
			Dispose();
		}
		[RelayCommand]
		public void Cancel()
		{
			_cancellation.Cancel();
			// Blocks until every import has finished; the continuation observes failures, so Wait
			// does not throw for them.
			_importTask.Wait();
			DialogHostService.CloseDialog();
			Dispose();
		}
		public void Dispose()
		{
			// Apply and Cancel both dispose, so repeated calls must do nothing.
			if (_disposed) return;
			_disposed = true;
			foreach (var v in Entries)
			{
				if (!v.IsTemporary) continue;
				Directory.Delete(v.FolderPath, true);
			}
			_cancellation.Dispose();
		}

		private async Task ImportItem(IStorageItem query, CancellationToken ct)
		{
			try
			{
				await ExtractArchive(query, ct).ConfigureAwait(true);
			}
			catch (Exception ex)
			{
				// Errors is bound to the UI, so the add is posted there; the rethrow lets WhenAll
				// see the failure.
				Dispatcher.UIThread.Post(() => Errors.Add(new(query.Path.ToString(), ex.Message)));
				throw;
			}
		}

		private async Task ExtractArchive(IStorageItem query, CancellationToken ct)
		{
			// Storage items without a local path cannot be read and raise IOException.
			if (query.TryGetLocalPath() is string path)
			{
				// A file picker returns no folders, so a picked .dll stands for the folder holding it.
				if (path.EndsWith(".dll", StringComparison.OrdinalIgnoreCase) && File.Exists(path)) await ProcessFolder(Path.GetDirectoryName(path)!, false, ct).ConfigureAwait(true);
				else if (File.Exists(path))
				{
					using var archive = ZipFile.OpenRead(path);
					// An archive with no .dll entry is rejected before anything is extracted.
					if (!archive.Entries.Any(e => e.Name.EndsWith(".dll", StringComparison.OrdinalIgnoreCase)))
						throw new FileNotFoundException(LocalizeExtension.Localize("CannotOpenZip"));
					// A fresh GUID folder under the temp path keeps concurrent extractions apart.
					string dir = Path.Combine(MainApplication.Instance.Services.TempPath, Guid.NewGuid().ToString("N", CultureInfo.InvariantCulture));
					try
					{
						archive.ExtractToDirectory(dir);
						await ProcessFolder(dir, true, ct).ConfigureAwait(true);
					}
					catch (Exception)
					{
						// No entry will own this folder after a failure, so it is removed here.
						Directory.Delete(dir, true);
						throw;
					}
				}
				else if (Directory.Exists(path)) await ProcessFolder(path, false, ct).ConfigureAwait(true);
				else throw new NotSupportedException(LocalizeExtension.Localize("CannotOpenPath"));
			}
			else throw new IOException(LocalizeExtension.Localize("NonLocalPath"));
		}

		private async Task ProcessFolder(string path, bool isTemporary, CancellationToken ct)
		{
			var info = new DirectoryInfo(path);
			// Find assembly name
			var files = info.GetFiles("ext_*.dll");
			// Exactly one ext_*.dll must exist; none or several is an error.
			if (files.Length == 0) throw new FileNotFoundException(LocalizeExtension.Localize("CannotOpenPath"));
			if (files.Length > 1) throw new InvalidOperationException(LocalizeExtension.Localize("CannotOpenPath"));
			var n = files[0].Name;
			// Drops the four-character ".dll" suffix, so ext_Foo.dll gives ext_Foo.
			var assemblyName = n[..(n.Length - 4)];
			var dllpath = Path.Combine(info.FullName, assemblyName + ".dll");
			if (!File.Exists(dllpath)) throw new FileNotFoundException(LocalizeExtension.Localize("CannotOpenPath"));
			// Read info
			var einfo = await ExtensionManager.Instance.Resolver.ResolveDllAsync(dllpath, info, assemblyName, ct).ConfigureAwait(true);
			_extensions.TryGetValue(assemblyName, out var current);
			// A package whose hash equals the currently requested extension's is the same build
			// and is refused.
			if (current?.RequestedExtension is ExtensionInfo requested && requested.Hash.SequenceEqual(einfo.Hash))
				throw new InvalidOperationException(LocalizeExtension.Localize("CannotOpenPath"));
			// Check duplicate
			lock (_loadedInfos)
			{
				// Contains and Add share one lock, so two identical packages imported at once
				// cannot both pass.
				if (_loadedInfos.Contains(einfo)) throw new InvalidOperationException(LocalizeExtension.Localize("CannotOpenPath"));
				_loadedInfos.Add(einfo);
			}
			// The entry pairs the current requested extension, null if none, with the resolved one
			// and records whether its folder is temporary.
			Dispatcher.UIThread.Post(() => Entries.Add(new(current?.RequestedExtension, einfo, path, isTemporary)));
		}
	}
}
