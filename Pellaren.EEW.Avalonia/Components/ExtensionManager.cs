using App.Serialization;
using Pellaren.EEW.Extensions;
using Pellaren.EEW.Features;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition.Hosting;

namespace Components;

/// <summary>
/// Extension management.
/// </summary>
internal sealed class ExtensionManager {
	private ExtensionManager() { Resolver = new(); }
	private static ExtensionManager? instance;
	/// <summary>
	/// The singleton instance.
	/// </summary>
	public static ExtensionManager Instance => instance ??= new ExtensionManager();
	/// <summary>
	/// The global extension resolver.
	/// </summary>
	public ExtensionResolver Resolver { get; private set; }
	private readonly ExtensionEntryCollection __managedExtensions = [];
	/// <summary>
	/// The registered extension models.
	/// </summary>
	public IReadOnlyCollection<ExtensionViewModel> Entries => __managedExtensions;
	private bool __hasInitialized = false;
	/// <summary>
	/// Gets an extenstion model.
	/// </summary>
	/// <param name="assemblyName">The assembly name of the extension to get.</param>
	/// <param name="model">The extension model to get.</param>
	/// <returns>If the extension model was found.</returns>
	public bool TryGetEntry(string assemblyName, [System.Diagnostics.CodeAnalysis.NotNullWhen(true)] out ExtensionViewModel? model) {
		return __managedExtensions.TryGetValue(assemblyName, out model);
	}
	/// <summary>
	/// Occurs when the loaded extensions change.
	/// </summary>
	public event EventHandler? Changed;
	/// <summary>
	/// Gets an extension model by <see cref="ExtensionSelection"/>.
	/// </summary>
	/// <param name="extension">The extension.</param>
	/// <returns>The entry.</returns>
	public ExtensionViewModel GetEntry(ExtensionSelection extension) {
		return GetOrCreateEntry(extension.Imported);
	}
	/// <summary>
	/// Gets an extension model by <see cref="ExtensionInfo"/>.
	/// </summary>
	/// <param name="extension">The extension.</param>
	/// <returns>The entry.</returns>
	public ExtensionViewModel GetOrCreateEntry(ExtensionInfo extension) {
		// An existing entry keeps its current extension and only records the newly requested one,
		// so an update takes effect on the next load.
		if (!__managedExtensions.TryGetValue(extension.AssemblyName, out var entry))
			__managedExtensions.Add(entry = new ExtensionViewModel(extension));
		else entry.RequestedExtension = extension;
		return entry;
	}
	/// <summary>
	/// Unregister an extension.
	/// </summary>
	/// <param name="extension">The extension.</param>
	public void RemoveEntry(ExtensionInfo extension) {
		if (!__managedExtensions.TryGetValue(extension.AssemblyName, out var entry)) return;
		// An entry with a loaded extension stays in the collection with no request, so it is left
		// out of the saved set but still shows until restart.
		if (entry.CurrentExtension == null) __managedExtensions.Remove(extension.AssemblyName);
		else entry.RequestedExtension = null;
	}
	/// <summary>
	/// Saves the requested extensions and notifies the change.
	/// </summary>
	public void NotifyChanged() {
		var extensions = new List<ExtensionInfo>();
		// Only entries with a requested extension are saved; entries pending removal are dropped.
		extensions.AddRange(Entries.Select(x => x.RequestedExtension).OfType<ExtensionInfo>());
		GeneratorContext.Instance.Extensions = extensions.AsReadOnly();
		GeneratorContext.Instance.SaveToFile();
		Changed?.Invoke(this, EventArgs.Empty);
	}

	/// <summary>
	/// Resolves the extensions.
	/// </summary>
	/// <returns>Void.</returns>
	public async Task LoadAsync() {
		using AggregateCatalog catalog = [];
		if (!__hasInitialized) {
			// Staged updates are applied only once per process, before any extension assembly is
			// loaded.
			CleanExtensionTemp();
		}
		// Touching these types forces their assemblies to load before any extension is validated
		// or composed.
		_ = Pellaren.Measure.Units.Dimensionless;
		_ = new Feature(null);
		bool changed;
		do {
			changed = false;
			// A pass that validates one entry can let another validate, so the loop repeats until
			// a full pass changes nothing; entries that already have a current extension are
			// skipped.
			foreach (var entry in __managedExtensions) {
				if (entry.CurrentExtension != null) continue;
				if (await entry.ValidateAsync().ConfigureAwait(true))
					changed = true;
				await Task.Yield();
			}
		} while (changed);
		ExtensionRegistry.Instance.LoadExtensions();
		// The first load initializes collectors once; later loads refresh the automatic components
		// of the existing entries instead.
		if (__hasInitialized) {
			ExtensionRegistry.Instance.RefreshAutomatic();
		}
		else {
			__hasInitialized = true;
			ExtensionRegistry.Instance.InitializeCollectors();
		}
	}
	/// <summary>
	/// Clears the extension temporary folder.
	/// </summary>
	private static void CleanExtensionTemp() {
		var dire = new DirectoryInfo(AppUtils.AppGlobalPaths.Instance.ExtensionsTempPath);
		if (!dire.Exists) return;
		foreach (var di in dire.EnumerateDirectories()) {
			var diTarget = Path.Combine(AppUtils.AppGlobalPaths.Instance.ExtensionsPath, di.Name);
			if (Directory.Exists(diTarget)) {
				// The old copy is removed first so files missing from the staged version do not
				// linger.
				Directory.Delete(diTarget, true);
			}
			try {
				DirectoryCopier.CopyDirectoryRecursive(di.FullName, diTarget, true);
				di.Delete(true);
			}
			catch (IOException) {
				// A staged folder that failed to copy is kept for a later retry unless it is
				// empty.
				if (di.GetFileSystemInfos().Length == 0) di.Delete(true);
			}
		}
	}

	/// <summary>
	/// Gets the storage path of an extension.
	/// </summary>
	/// <param name="extension">The extension.</param>
	/// <returns>The storage path.</returns>
	public static string GetInstallPath(ExtensionInfo extension) {
		return Path.Combine(AppUtils.AppGlobalPaths.Instance.ExtensionsPath, extension.AssemblyName);
	}
	/// <summary>
	/// Gets the staging path of an extension.
	/// </summary>
	/// <param name="extension">The extension.</param>
	/// <returns>The staging path.</returns>
	public static string GetStagingPath(ExtensionInfo extension) {
		return Path.Combine(AppUtils.AppGlobalPaths.Instance.ExtensionsTempPath, extension.AssemblyName);
	}

	/// <summary>
	/// Keyed by the effective extension's assembly name; lookups by assembly name rely on that name
	/// matching the key used here.
	/// </summary>
	private sealed class ExtensionEntryCollection : KeyedCollection<string, ExtensionViewModel> {
		protected override string GetKeyForItem(ExtensionViewModel item) {
			return item.EffectiveExtension.AssemblyName;
		}
	}
}
