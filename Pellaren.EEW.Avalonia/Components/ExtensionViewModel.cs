/*
 * Holds the UI state for one extension and checks a loaded dependency assembly's version against
 * the version an extension requires. Version checks report to two sinks the caller supplies: a
 * version that is too low becomes a FileLoadException in the exception list, while a missing,
 * unknown or incompatible version only adds a localized line to the text builder.
 */
using App.Serialization;
using CommunityToolkit.Mvvm.Input;
using Pellaren.EEW;
using Pellaren.EEW.ComponentModel;
using Pellaren.EEW.Extensions;
using PackageBrowser;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;

namespace Components;

sealed partial class ExtensionViewModel {
	public Assembly LoadedAssembly { get; private set; }
	public ExtensionInfo CurrentExtension { get; private set; }
	public ExtensionInfo RequestedExtension { get; set; }
	/// <summary>
	/// The requested extension wins over the current one, and reading this throws when neither is
	/// set.
	/// </summary>
	public ExtensionInfo EffectiveExtension => RequestedExtension ?? CurrentExtension ?? throw new InvalidOperationException();
	public string Name { get; private set; }
	public string Label { get; private set; } = "";
	/// <summary>
	/// Assemblies named here skip the compatibility test, but only after the too-low check has
	/// passed.
	/// </summary>
	static readonly HashSet<string> CompatibilityList = new()
	{ "Pellaren.EEW.DefaultSources", "Pellaren.EEW.AGNIRegion"};

	public ExtensionViewModel(ExtensionInfo extension) {
		RequestedExtension = extension;
	}

	public void SetName(string name) {
		Name = name;
	}

	[RelayCommand]
	public async Task ExecuteAsync() {
		await DialogHostService.ShowDialog(new CacheEntryViewModel(this)).ConfigureAwait(true);
	}

	static void CheckDependencyVersion(List<Exception> exceptions, StringBuilder builder, AssemblyName requiredName, Assembly assembly) {
		string name = requiredName.Name;
		Version requiredVersion = requiredName.Version;
		// Each early return below ends the check, so an assembly produces at most one message or
		// exception.
		if (requiredVersion == null) {
			builder.AppendLine(string.Format(SharedCultures.CurrentCulture, LocalizeExtension.Localize("Extension_Dependency_VersionUnspecified"), name));
			return;
		}
		Version loadedVersion = assembly.GetName().Version;
		if (loadedVersion == null) {
			builder.AppendLine(string.Format(SharedCultures.CurrentCulture, LocalizeExtension.Localize("Extension_Dependency_VersionUnknown"), name, requiredVersion));
			return;
		}
		if (loadedVersion < requiredVersion) {
			exceptions.Add(new FileLoadException(string.Format(SharedCultures.CurrentCulture, LocalizeExtension.Localize("Extension_Dependency_VersionTooLow"), name, loadedVersion, requiredVersion)));
			return;
		}
		if (name != null && CompatibilityList.Contains(name)) return;
		var versioningModel = assembly.GetCustomAttribute<VersioningModelAttribute>();
		bool incompatible = versioningModel == null
			? loadedVersion > requiredVersion
			: !versioningModel.IsCompatible(requiredVersion, loadedVersion);
		if (!incompatible) return;
		builder.AppendLine(string.Format(SharedCultures.CurrentCulture, LocalizeExtension.Localize("Extension_Dependency_VersionIncompatible"), name, loadedVersion, requiredVersion));
	}
}
