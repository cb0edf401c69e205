/*
 * Tests extension import from folders. ExtensionFilter reviews picked folders against the current
 * entries. Applying it installs the extension into the cache and records it in the settings, and
 * ExtensionLoadViewModel then loads it into its own load context. ComponentBinder rebuilds a saved
 * request against the extension's builders. An update to a loaded extension is staged and moved
 * into place by the private CleanExtensionTemp. Folder copies the built ext_LocalFeed assembly
 * into a temp folder, and Review shows one shared window for dialogs and waits until the filter
 * has loaded.
 */
using System.Collections;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.Loader;
using System.Text;
using App.Serialization;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Platform.Storage;
using Components;
using DialogHostAvalonia;
using PackageBrowser;
using Pellaren.EEW.ComponentModel;
using Pellaren.EEW.Extensions;
using Xunit;

namespace Pellaren.EEW.Tests.Flows;

/// <summary>
/// Exposes the given builders and a plain list of built items; Components and Items are the same
/// list, so tests read whatever the binder adds.
/// </summary>
sealed class TestCollector(bool automatic, params IBuilder[] builders) : IComponentCollector {
	public bool IsAutomatic => automatic;
	public IEnumerable<IBuilder> Builders => builders;
	public List<object> Items { get; } = [];
	public IList Components => Items;
}

[Collection("Settings file")]
public class ExtensionsFlowTests {
	/// <summary>
	/// Location of the assembly that defines LocalFeedMessage, copied into each folder as the
	/// extension dll.
	/// </summary>
	static readonly string Dll = typeof(LocalFeed.LocalFeedMessage).Assembly.Location;

	/// <summary>A copy of the built ext_LocalFeed folder, with the given extra files.</summary>
	static string Folder(params string[] extra) {
		var dir = Directory.CreateTempSubdirectory("ext").FullName;
		File.Copy(Dll, Path.Combine(dir, "ext_LocalFeed.dll"));
		// Each extra file holds its own name as text; the tests check only whether it exists.
		foreach (var f in extra) File.WriteAllText(Path.Combine(dir, f), f);
		return dir;
	}

	/// <summary>
	/// Created once and reused, so every review gets the same storage provider and dialog hosts.
	/// </summary>
	static Window? s_window;

	static async Task<ExtensionFilter> Review(IEnumerable<Components.ExtensionViewModel> current, params string[] paths) {
		if (s_window == null) {
			s_window = new Window { Content = new DialogHost { Identifier = @"global\cre-access", Content = new DialogHost { Identifier = @"global\sla" } } };
			s_window.Show();
		}
		// Paths are turned into folder items through the window's storage provider, since the
		// filter takes storage items, not strings.
		var items = await Task.WhenAll(paths.Select(p => s_window.StorageProvider.TryGetFolderFromPathAsync(new Uri(p))));
		var filter = new ExtensionFilter(items!, current);
		await LocalFeedSource.Until(() => !filter.IsLoading);
		return filter;
	}

	static void Apply(ExtensionFilter filter) {
		// The filter is shown as a dialog before ApplyCommand runs; the dialog's task is not
		// awaited.
		_ = DialogHostService.ShowDialog(filter);
		filter.ApplyCommand.Execute(null);
	}

	[AvaloniaFact]
	public async Task AFolderIsReviewedLoadedComposedAndItsUpdateStagedUntilStart() {
		var registry = ExtensionManager.Instance;
		var dir = Folder();

		// A first review of an unknown folder gives one entry whose Current is null: nothing
		// installed matches it.
		var reviewed = Assert.Single((await Review(registry.Entries, dir)).Entries);
		Assert.Null(reviewed.Current);
		var info = reviewed.Imported;
		Assert.Equal(("ext_LocalFeed", new Version(1, 0, 0, 0), "Local EEW feed"), (info.AssemblyName, info.Version, info.DisplayName));
		// Reading the identity loads nothing into the app.
		Assert.DoesNotContain(AssemblyLoadContext.All.Where(c => c != AssemblyLoadContext.Default && !c.IsCollectible).SelectMany(c => c.Assemblies), a => a.GetName().Name == "ext_LocalFeed");
		// A second review of the same folder is applied; the dll is then expected in the install
		// path while the picked folder is left in place.
		Apply(await Review(registry.Entries, dir));
		var cache = ExtensionManager.GetInstallPath(info);
		Assert.True(File.Exists(Path.Combine(cache, "ext_LocalFeed.dll")));
		Assert.True(Directory.Exists(dir));
		Assert.Contains(GeneratorContext.Instance.Extensions, e => e.AssemblyName == "ext_LocalFeed");

		// The import dialog loads what was applied and shows its progress until then.
		var import = new ExtensionLoadViewModel();
		var shown = DialogHostService.ShowDialog(import);
		Assert.True(import.IsLoading);
		await LocalFeedSource.Until(() => !import.IsLoading);
		// It closes by itself unless an extension failed or left a note; then its OK closes it.
		if (!shown.IsCompleted) import.LoadCommand.Execute(null);
		Assert.True(registry.TryGetEntry("ext_LocalFeed", out var entry));
		Assert.Null(entry.Name);
		Assert.NotSame(AssemblyLoadContext.Default, AssemblyLoadContext.GetLoadContext(entry.LoadedAssembly));
		// Builders that belong to the extension are found by comparing their type's assembly with
		// the loaded one; four are expected.
		var builders = ExtensionRegistry.Instance.Collectors.SelectMany(c => c.Builders).Where(b => b.GetType().Assembly == entry.LoadedAssembly).ToArray();
		Assert.Equal(4, builders.Length);
		// After a restart the saved request names the builder by its assembly-qualified name; the binder finds it again.
		var source = builders.Single(b => b.GetProperties().Any());
		// The value is serialized the way saved settings hold it, keyed by the property name.
		var request = new BuildRequest(source.GetType().AssemblyQualifiedName!, new Dictionary<string, byte[]> {
			["FeedPath"] = JsonPropertySerializers.SerializeProperty("feed.txt", TypeDescriptor.GetProperties(source)["FeedPath"]!),
		});
		var collector = new TestCollector(false, builders);
		new ComponentBinder(collector, [request]).BuildAll();
		Assert.IsAssignableFrom<ISourceWorker>(Assert.Single(collector.Items));

		// An update of a loaded extension is staged and replaces the installed folder at the next start.
		var update = await Review(registry.Entries, Folder("notes.txt"));
		// The update's Current carries the installed extension's hash, tying the new folder to the
		// extension already loaded.
		Assert.Equal(info.Hash, Assert.Single(update.Entries).Current!.Hash);
		Apply(update);
		Assert.True(File.Exists(Path.Combine(ExtensionManager.GetStagingPath(info), "notes.txt")));
		Assert.False(File.Exists(Path.Combine(cache, "notes.txt")));
		// CleanExtensionTemp is private and static, so it is called by reflection, as a start
		// would call it.
		typeof(ExtensionManager).GetMethod("CleanExtensionTemp", BindingFlags.NonPublic | BindingFlags.Static)!.Invoke(null, null);
		Assert.True(File.Exists(Path.Combine(cache, "notes.txt")));
		Assert.False(Directory.Exists(ExtensionManager.GetStagingPath(info)));
	}

	[AvaloniaTheory]
	[InlineData("no dll")]
	[InlineData("two dlls")]
	[InlineData("picked twice")]
	[InlineData("same hash")]
	public async Task RejectionsAreListedAsErrors(string kind) {
		// Each case alters a fresh folder so that it has exactly one problem.
		var dir = Folder();
		string[] picked = [dir];
		List<Components.ExtensionViewModel> current = [];
		if (kind == "no dll") File.Move(Path.Combine(dir, "ext_LocalFeed.dll"), Path.Combine(dir, "readme.txt"));
		if (kind == "two dlls") File.Copy(Dll, Path.Combine(dir, "ext_Other.dll"));
		// Two identical copies: one is expected as an entry and the other as the single error.
		if (kind == "picked twice") picked = [dir, Folder()];
		// Resolving the same dll into current makes the picked folder match an entry that is
		// already there.
		if (kind == "same hash")
			current.Add(new(await new ExtensionResolver().ResolveDllAsync(Path.Combine(dir, "ext_LocalFeed.dll"), new DirectoryInfo(dir), "ext_LocalFeed", default)));

		using var filter = await Review(current, picked);

		// Only "picked twice" keeps an entry, and every case expects exactly one error.
		Assert.Equal(kind == "picked twice" ? 1 : 0, filter.Entries.Count);
		Assert.Single(filter.Errors);
	}

	[Theory]
	[InlineData("Pellaren.EEW.Tests", null, false, "no version is required")]
	[InlineData("Pellaren.EEW.Tests", "9.0", true, "")]
	[InlineData("Pellaren.EEW.Tests", "0.9", false, "may not work with 0.9")]
	[InlineData("Pellaren.EEW.Tests", "1.0.0.0", false, "")]
	[InlineData("Pellaren.EEW.DefaultSources", "0.9", false, "")]
	public void DependencyVersionCheckOutcomes(string name, string? required, bool fails, string note) {
		List<Exception> errors = [];
		var notes = new StringBuilder();
		typeof(Components.ExtensionViewModel).GetMethod("CheckDependencyVersion", BindingFlags.NonPublic | BindingFlags.Static)!
			.Invoke(null, [errors, notes, new AssemblyName(name) { Version = required == null ? null : new Version(required) }, typeof(ExtensionsFlowTests).Assembly]);
		Assert.Equal(fails, errors.Count == 1);
		Assert.Equal(note == "", notes.Length == 0);
		// Contains with an empty note always passes, so the rows with "" are checked only by the
		// length assertion above.
		Assert.Contains(note, notes.ToString());
	}
}
