/*
 * Checks that the about catalog lists eight component assemblies, each with a distinct name and a
 * version. It also checks that the settings view shows the developer tab exactly when
 * IsDeveloperOptionsVisible is set.
 */
using App.Serialization;
using App.Views;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Threading;
using Avalonia.VisualTree;
using PackageBrowser;
using Xunit;

namespace Pellaren.EEW.Tests.Flows;

[Collection("Settings file")]
public class AboutTests {
	[Fact]
	public void About_lists_each_component_assembly_once_with_its_localized_name_and_version() {
		var entries = new AssemblyCatalog().Entries;
		Assert.Equal(8, entries.Count);
		Assert.Equal(8, entries.Select(e => e.Name).Distinct().Count());
		Assert.Contains(entries, e => e.Name == "Pellaren EEW core");
		Assert.Contains(entries, e => e.Name == "Seismic measures");
		Assert.All(entries, e => Assert.NotNull(e.Version));
	}

	[AvaloniaTheory]
	[InlineData(false)]
	[InlineData(true)]
	public void The_developer_tab_shows_only_when_the_setting_is_on(bool on) {
		GeneratorContext.Instance.IsDeveloperOptionsVisible = on;
		// The finally puts the shared setting back to false, so later tests see it off whichever
		// case ran.
		try {
			var window = new Window { Content = new SettingsView { DataContext = new SettingsViewModel() } };
			window.Show();
			// RunJobs lets the dispatcher finish pending work so the visual tree holds the tab
			// items before they are searched.
			Dispatcher.UIThread.RunJobs();
			var tab = window.GetVisualDescendants().OfType<TabItem>().Single(t => t.Content is ContentControl { Content: DevelopViewModel });
			Assert.Equal(on, tab.IsVisible);
			window.Close();
		}
		finally { GeneratorContext.Instance.IsDeveloperOptionsVisible = false; }
	}
}
