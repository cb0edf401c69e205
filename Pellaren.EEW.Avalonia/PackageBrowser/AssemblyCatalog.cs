/*
 * Builds a fixed, ordered list of display entries, one per assembly in the static array, each
 * pairing a name looked up in the "Assemblies" string set of the current UI culture with that
 * assembly's version.
 */
using System.Collections.ObjectModel;
using System.Reflection;
using Pellaren.EEW;
using Pellaren.EEW.App;
using Pellaren.EEW.Features;
using Pellaren.EEW.Measure;
using Pellaren.EEW.TTS;
using Pellaren.Measure;

namespace PackageBrowser;

sealed partial class AssemblyCatalog : ViewModelBase {
	static readonly Assembly[] _assemblies = [
		typeof(AssemblyCatalog).Assembly,
		typeof(ReportGroup).Assembly,
		typeof(ISourceWorker).Assembly,
		typeof(Feature).Assembly,
		typeof(TTSEntry).Assembly,
		typeof(Quantity).Assembly,
		typeof(NamedUnit).Assembly,
		typeof(TagTypeKeys).Assembly,
	];
	readonly Collection<AssemblyEntry> _entries;
	public Collection<AssemblyEntry> Entries => _entries;
	public AssemblyCatalog() {
		_entries = new();
		foreach (var assembly in _assemblies) _AddAssembly(assembly);
	}
	void _AddAssembly(Assembly assembly) {
		using var res = new LocalizedResource("", SharedCultures.CurrentUICulture);
		string name = assembly.GetName().Name ?? "";
		// When the lookup returns null, the raw assembly name is shown instead, and that is an
		// empty string if the assembly has no name.
		string displayName = res.RootMessageStringSet.GetStringSetRequired("Assemblies").GetString(name) ?? name;
		Entries.Add(new AssemblyEntry(displayName, assembly.GetName().Version));
	}
}
