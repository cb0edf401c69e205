/*
 * Drives BuilderDialogViewModel through its dialogs to add, rename, disable and re-enable
 * components. It checks both the collector's items and the ExtensionsConfig entry written to the
 * settings file. Each test registers a fresh request set under Key in GeneratorContext.Instance,
 * binds a TestCollector to it through ComponentBinder, and removes the key at the end. Saved()
 * parses the settings file again, so every check sees what was actually written.
 */
using System.Globalization;
using System.Text.Json;
using App.Serialization;
using App.Views;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Components;
using DialogHostAvalonia;
using PackageBrowser;
using Pellaren.EEW.ComponentModel;
using PropertyBindings;
using Xunit;

namespace Pellaren.EEW.Tests.Flows;

[Collection("Settings file")]
public class ComponentsFlowTests {
	public sealed class FileBuilder : IBuilder {
		public string Path { get; set; } = "";
		public string GetName(ref CultureInfo culture) => "File";
		/// <summary>
		/// An empty path throws BuildException, which the first test uses to reach the message
		/// dialog.
		/// </summary>
		public object Build(ref CultureInfo culture) => Path == "" ? throw new BuildException("No path.") : new FileInfo(Path);
	}

	public sealed class ClockBuilder : IBuilder {
		public string GetName(ref CultureInfo culture) => "Clock";
		public object Build(ref CultureInfo culture) => TimeProvider.System;
	}

	const string Key = "Tests.Collector, Tests";

	static JsonElement[] Saved() => JsonDocument.Parse(File.ReadAllText(global::App.Serialization.Properties.Settings.Default.SettingsPath))
		.RootElement.GetProperty("ExtensionsConfig").GetProperty(Key).EnumerateArray().ToArray();

	[AvaloniaFact]
	public async Task AddWithTheEditorRenameDisableAndEnableAreWrittenToTheSettingsFile() {
		var inner = new DialogHost { Identifier = @"global\sla" };
		var outer = new DialogHost { Identifier = @"global\cre-access", Content = inner };
		new Window { Content = outer }.Show();
		object? Shown() => inner.DialogContent ?? outer.DialogContent;
		HashSet<BuildRequest> requests = [];
		GeneratorContext.Instance.ExtensionsConfig[Key] = requests;
		// After BuildAll the page is expected to list only Clock; File, with its empty path, adds
		// no entry.
		var collector = new TestCollector(true, new FileBuilder(), new ClockBuilder());
		var binder = new ComponentBinder(collector, requests);
		binder.BuildAll();
		var page = new BuilderDialogViewModel(binder, "Tests");
		Assert.Equal("Clock", Assert.Single(page.Entries).DisplayName);

		// A value the builder rejects (no path) shows the message dialog and adds nothing.
		var add = page.RunCommand.ExecuteAsync(null);
		// The add command stays pending while its dialogs are open, so it is awaited only after
		// they close; Shown() reads whichever host has content.
		var list = Assert.IsType<BuilderListViewModel>(Shown());
		list.SelectedBuilder = list.Builders.Single(b => b.Name == "File");
		list.ConfirmCommand.Execute(null);
		Assert.Contains("No path.", Assert.IsType<MessageDialogViewModel>(Shown()).Description);
		// Closing the message dialog lets the pending add end with nothing added: still one entry
		// and one request.
		DialogHostService.CloseDialog();
		await add;
		Assert.Single(page.Entries);
		Assert.Single(requests);

		add = page.RunCommand.ExecuteAsync(null);
		// Clearing and then reselecting File makes the selection change again, since the list
		// still had File from the failed try.
		list.SelectedBuilder = null;
		list.SelectedBuilder = list.Builders.Single(b => b.Name == "File");
		Assert.Single(list.PropertyEditor.Properties).Value.Value = "quakes.txt";
		list.ConfirmCommand.Execute(null);
		await add;
		// Items[1] is the new file, after the Clock item that the binder built first.
		Assert.Equal("quakes.txt", Assert.IsType<FileInfo>(collector.Items[1]).Name);
		// After a successful add, the dialog shows the ComponentView of the new row.
		var row = Assert.IsType<ComponentViewModel>(Assert.IsType<ComponentView>(Shown()).DataContext);
		Assert.Equal(2, page.Entries.Count);

		// The edit view renames it; closing it writes the name.
		row.Name = "Quakes";
		Assert.Equal("Quakes", row.DisplayName);
		DialogHostService.CloseDialog();
		Assert.Contains(Saved(), r => r.GetProperty("Name").GetString() == "Quakes");

		// Disabling the default clock leaves a removal marker in the file; enabling removes it.
		page.Entries.Single(e => e.DisplayName == "Clock").RemoveCommand.Execute(null);
		Assert.DoesNotContain(TimeProvider.System, collector.Items);
		Assert.Contains(Saved(), r => r.GetProperty("IsRemoval").GetBoolean());
		// The disabled clock shows as its own IsRemoval entry, so detaching that entry is what
		// enables it.
		page.Entries.Single(e => e.IsRemoval).DetachCommand.Execute(null);
		Assert.Contains(TimeProvider.System, collector.Items);
		Assert.DoesNotContain(Saved(), r => r.GetProperty("IsRemoval").GetBoolean());
		Assert.Equal(2, page.Entries.Count);
		// Removing the key keeps this test's requests out of the shared settings for later tests.
		GeneratorContext.Instance.ExtensionsConfig.Remove(Key);
	}

	[AvaloniaFact]
	public async Task ASecondComponentOfABuilderGetsItsOwnRowAndRemovingOneLeavesTheOther() {
		// Only the outer host is read in this test, so the inner one needs no variable.
		var outer = new DialogHost { Identifier = @"global\cre-access", Content = new DialogHost { Identifier = @"global\sla" } };
		new Window { Content = outer }.Show();
		HashSet<BuildRequest> requests = [];
		GeneratorContext.Instance.ExtensionsConfig[Key] = requests;
		var binder = new ComponentBinder(new TestCollector(false, new FileBuilder()), requests);
		var page = new BuilderDialogViewModel(binder, "Tests");
		foreach (var path in new[] { "a.txt", "b.txt" }) {
			var add = page.RunCommand.ExecuteAsync(null);
			var list = Assert.IsType<BuilderListViewModel>(outer.DialogContent);
			// Clearing first makes reselecting the sole builder count as a change on the second
			// pass as well.
			list.SelectedBuilder = null;
			list.SelectedBuilder = list.Builders.Single();
			Assert.Single(list.PropertyEditor.Properties).Value.Value = path;
			list.ConfirmCommand.Execute(null);
			await add;
			DialogHostService.CloseDialog();
		}
		Assert.Equal(2, page.Entries.Count);
		// Change.State holds the built FileInfo, which tells the two rows apart.
		page.Entries.Single(e => ((FileInfo)e.Change.State).Name == "a.txt").RemoveCommand.Execute(null);
		Assert.Equal("b.txt", ((FileInfo)Assert.Single(page.Entries).Change.State).Name);
		GeneratorContext.Instance.ExtensionsConfig.Remove(Key);
	}
}
