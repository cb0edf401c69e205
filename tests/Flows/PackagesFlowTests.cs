/*
 * Installs ext_LocalFeed from a TestRepository that serves the package list, package info and
 * version info while the zip is missing at first. The download panel therefore shows its
 * no-version message. Adding the zip and restarting the download leads on to the extension review.
 * Beforehand the test removes any installed ext_LocalFeed entry and the temp folder, and hands the
 * test window's storage provider to MainApplication by reflection.
 */
using System.IO.Compression;
using App.Serialization;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Components;
using DialogHostAvalonia;
using PackageBrowser;
using Pellaren.EEW.Tests.ViewModels;
using Xunit;

namespace Pellaren.EEW.Tests.Flows;

[Collection("Settings file")]
public class PackagesFlowTests {
	[AvaloniaFact]
	public async Task InstallShowsNoVersionThenRetryDownloadsIntoTheReview() {
		using var repo = new TestRepository();
		// The package list keys its platform entry by the running platform name, which is put in
		// place of HERE below.
		string here = global::Core.MainCodedata.Runtime.Platform, dir = "repo/ext_LocalFeed/ext_LocalFeed/";
		var zip = new MemoryStream();
		// leaveOpen true keeps the MemoryStream usable after the archive is disposed, when its
		// bytes are handed to the repository.
		using (var archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
			archive.CreateEntryFromFile(typeof(LocalFeed.LocalFeedMessage).Assembly.Location, "ext_LocalFeed.dll");
		repo.Add("repo/PackageList.json", """[{"id":"ext_LocalFeed","platforms":{"HERE":{"name":"ext_LocalFeed","latestVersion":{"version":"1.0.0.0"}}}}]""".Replace("HERE", here));
		repo.Add(dir + "PackageInfo.json", """{"name":"ext_LocalFeed","latestVersion":{"version":"1.0.0.0"},"versions":["1.0.0.0"]}""");
		repo.Add(dir + "1.0.0.0/VersionInfo.json", """{"version":"1.0.0.0","files":[{"name":"ext_LocalFeed.zip"}]}""");
		if (ExtensionManager.Instance.TryGetEntry("ext_LocalFeed", out var old)) ExtensionManager.Instance.RemoveEntry(old.EffectiveExtension);
		// As on a first run, the temporary folder does not exist yet.
		if (Directory.Exists(MainApplication.Instance.Services.TempPath)) Directory.Delete(MainApplication.Instance.Services.TempPath, true);
		var inner = new DialogHost { Identifier = @"global\sla" };
		var outer = new DialogHost { Identifier = @"global\cre-access", Content = inner };
		var window = new Window { Content = outer };
		window.Show();
		// The program takes the storage provider from its main window.
		typeof(MainApplication).GetProperty(nameof(MainApplication.StorageProvider))!.SetValue(MainApplication.Instance, window.StorageProvider);
		object? Shown() => outer.DialogContent ?? inner.DialogContent;

		using var vm = new RepositoryViewModel { SelectedRepository = repo.ListUri };
		var list = await vm.FetchTask.Task;
		var package = list.SelectedPackage = Assert.Single(list.AllPackages);
		await list.SelectedPackageDetails.Task;
		// The install is started only once the package reports that it can be installed.
		await LocalFeedSource.Until(() => package.CanInstall);

		// The zip is not on the server yet: the download shows the "no version" reason; Retry gets it once it is.
		var install = package.InstallCommand.ExecuteAsync(null);
		await LocalFeedSource.Until(() => Shown() is DownloadPanel { IsFinished: true });
		var panel = (DownloadPanel)Shown()!;
		Assert.Contains(string.Format(LocalizeExtension.Localize("PackageDownloadDialog_DownloadFailed_NoVersion"), "ext_LocalFeed", "1.0.0.0"), panel.ErrorMessage);
		// Serving the zip only now means Retry, not the first attempt, is the download that
		// succeeds.
		repo.Files[dir + "1.0.0.0/ext_LocalFeed.zip"] = zip.ToArray();
		panel.RestartCommand.Execute(null);

		await LocalFeedSource.Until(() => Shown() is ExtensionFilter { IsLoading: false });
		var review = (ExtensionFilter)Shown()!;
		Assert.Equal("ext_LocalFeed", Assert.Single(review.Entries).Imported.AssemblyName);
		review.CancelCommand.Execute(null);
		await install;
		// The downloaded file is expected to be removed once the review is cancelled and the
		// install finishes.
		await LocalFeedSource.Until(() => !File.Exists(Assert.Single(panel.DownloadTasks).DownloadFilePath));
	}
}
