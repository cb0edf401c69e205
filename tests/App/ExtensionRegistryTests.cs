using Avalonia.Headless.XUnit;
using App.Serialization;
using Components;
using Pellaren.EEW.Extensions;
using Xunit;

namespace Pellaren.EEW.Tests.App;

/// <summary>
/// Tests in this collection share the settings path and file, so xUnit runs them one after another.
/// </summary>
[Collection("Settings file")]
public class ExtensionRegistryTests {
	[AvaloniaFact] // the test app must be up first: its start sets the settings path too
	public void Entries_follow_requests_and_NotifyChanged_saves_the_requested_ones() {
		var path = Path.Combine(Directory.CreateTempSubdirectory().FullName, "Settings.json");
		global::App.Serialization.Properties.Settings.Default.SettingsPath = path;
		var registry = ExtensionManager.Instance;
		var feed = new ExtensionInfo { AssemblyName = "ext_Feed", Version = new(1, 0) };
		var feed2 = new ExtensionInfo { AssemblyName = "ext_Feed", Version = new(2, 0) };
		var clock = new ExtensionInfo { AssemblyName = "ext_Clock" };
		int changed = 0;
		registry.Changed += (_, _) => changed++;

		var entry = registry.GetOrCreateEntry(feed);
		// Looking an entry up by selection finds it by assembly name and records the selection's
		// requested version on it.
		Assert.Same(entry, registry.GetEntry(new ExtensionSelection(feed, feed2, "", true)));
		Assert.Same(feed2, entry.RequestedExtension);
		registry.GetOrCreateEntry(clock);
		registry.RemoveEntry(clock);
		// NotifyChanged raises Changed once and saves each entry's requested extension. A removed
		// entry is not saved.
		registry.NotifyChanged();

		Assert.False(registry.TryGetEntry("ext_Clock", out _));
		Assert.True(registry.TryGetEntry("ext_Feed", out var found));
		Assert.Same(entry, found);
		Assert.Same(feed2, Assert.Single(GeneratorContext.Instance.Extensions, e => e.AssemblyName is "ext_Feed" or "ext_Clock"));
		Assert.Contains("ext_Feed", File.ReadAllText(path));
		Assert.Equal(1, changed);
	}
}
