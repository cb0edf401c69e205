/*
 * Serves a four-package list from TestRepository and registers two of the packages as installed
 * extensions. It checks that RepositoryViewModel loads the list, keeps only packages for the
 * running platform, counts the one with a newer listed version and filters by FilterIndex. Tests
 * in the "Settings file" collection do not run in parallel with each other, because
 * ExtensionManager.Instance is shared.
 */
using Avalonia.Headless.XUnit;
using Avalonia.Threading;
using Components;
using PackageBrowser;
using Pellaren.EEW.Extensions;
using Xunit;

namespace Pellaren.EEW.Tests.ViewModels;

[Collection("Settings file")]
public class RepositoryViewModelTests {
	[AvaloniaFact]
	public async Task FiltersAndCountsPackagesByInstalledVersion() {
		using var repo = new TestRepository();
		// An anonymous object serialized into the same JSON shape as the package list.
		object Package(string id, string version, string platform) =>
			new { id, platforms = new Dictionary<string, object> { [platform] = new { name = id, latestVersion = new { version } } } };
		// Only ext_RepoD is listed for a platform other than the running one.
		string here = global::Core.MainCodedata.Runtime.Platform;
		repo.Add("repo/PackageList.json", System.Text.Json.JsonSerializer.Serialize(new[] {
			Package("ext_RepoC", "2.0.0", here), Package("ext_RepoA", "1.1.0", here), Package("ext_RepoB", "1.0.0", here), Package("ext_RepoD", "1.0.0", "other-os") }));
		// A is installed in an older version, B in the listed one.
		ExtensionManager.Instance.GetOrCreateEntry(new ExtensionInfo { AssemblyName = "ext_RepoA", Version = new(1, 0, 0) });
		ExtensionManager.Instance.GetOrCreateEntry(new ExtensionInfo { AssemblyName = "ext_RepoB", Version = new(1, 0, 0) });

		using var vm = new RepositoryViewModel { SelectedRepository = repo.ListUri };
		Assert.True(vm.IsLoading);
		var list = await vm.FetchTask.Task;
		// The changed count is set after FetchTask completes, so the test polls for up to 5 s (500
		// × 10 ms).
		for (int i = 0; i < 500 && vm.ChangedPackageCount == 0; i++) await Task.Delay(10);
		Assert.False(vm.IsLoading);
		string[] Shown() => list.FilteredPackages.Select(p => p.PackageId).ToArray();

		// D is dropped and the rest come back sorted by id, not in listed order.
		Assert.Equal(["ext_RepoA", "ext_RepoB", "ext_RepoC"], list.AllPackages.Select(p => p.PackageId));
		// Only A, installed at 1.0.0 with 1.1.0 listed, has a newer version. B matches its listed
		// version.
		Assert.Equal(1, vm.ChangedPackageCount);
		vm.FilterIndex = 1;
		// The filter is applied on the UI dispatcher, so queued jobs are run before reading.
		Dispatcher.UIThread.RunJobs();
		Assert.Equal(["ext_RepoA", "ext_RepoB"], Shown());
		vm.FilterIndex = 2;
		Dispatcher.UIThread.RunJobs();
		Assert.Equal(["ext_RepoA"], Shown());
		vm.FilterIndex = 0;
		Dispatcher.UIThread.RunJobs();
		Assert.Equal(3, Shown().Length);
	}
}
