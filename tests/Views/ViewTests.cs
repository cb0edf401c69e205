/*
 * Shows view models in headless Avalonia windows and checks that the app's data templates turn
 * each into its intended view. It also checks that the main window's map pans on a drag, and that
 * the shell switches pages, goes back and hosts dialogs and snackbars. Further tests check that
 * leaving the settings page writes the settings file and that a message dialog returns the chosen
 * button's result. Show pumps the UI dispatcher after showing a window, so templates and bindings
 * are in place before the visual tree is searched.
 */
using App.Serialization;
using App.Views;
using App.PropertyViews;
using Avalonia.Controls;
using Avalonia;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.Styling;
using Avalonia.Threading;
using Avalonia.VisualTree;
using DialogHostAvalonia;
using Material.Styles.Controls;
using PackageBrowser;
using Pellaren.EEW.Tests.ViewModels;
using PropertyBindings;
using Xunit;

namespace Pellaren.EEW.Tests.Views;

// Views save settings through the extension registry, like the tests that own the settings file.
[Collection("Settings file")]
public class ViewTests {
	/// <summary>
	/// Wrapping the model in a ContentControl makes the app's data templates choose its view.
	/// </summary>
	static Window Show(object viewModel) =>
		Show(new Window { Content = new ContentControl { Content = viewModel }, Width = 1200, Height = 800 });

	static Window Show(Window window) {
		window.Show();
		Dispatcher.UIThread.RunJobs();
		return window;
	}

	/// <summary>
	/// Returns the first match in visual-tree order and throws if there is none.
	/// </summary>
	static T Find<T>(Visual root) where T : Visual => root.GetVisualDescendants().OfType<T>().First();

	/// <summary>
	/// Fails if any TextBlock starts with "Type '", the text a model shows when no view is found
	/// for it.
	/// </summary>
	static void AssertNoFallback(Visual root) =>
		Assert.DoesNotContain(root.GetVisualDescendants().OfType<TextBlock>(), t => t.Text?.StartsWith("Type '") == true);

	/// <summary>
	/// Each row names the model, the view type it must produce and a control that must appear
	/// inside that view.
	/// </summary>
	public static TheoryData<string, Type, Type> Screens => new() {
		{ nameof(ReportPageViewModel), typeof(PageHost), typeof(PagePickerView) },
		{ nameof(ReportListViewModel), typeof(ItemListView), typeof(ListBox) },
		{ nameof(PackageSelectionViewModel), typeof(PagePickerView), typeof(ListBox) },
		{ nameof(Host), typeof(PagesView), typeof(Expander) },
		{ nameof(ReportCardViewModel), typeof(ReportCardView), typeof(DashboardView) },
		{ nameof(ReportItemViewModel), typeof(ReportItemView), typeof(DashboardView) },
		{ nameof(SourceWorkerListViewModel), typeof(SourceWorkerListView), typeof(ListBox) },
		{ nameof(SettingsViewModel), typeof(SettingsView), typeof(FileDropView) },
		{ nameof(ExtensionsViewModel), typeof(FileDropView), typeof(FloatingButton) },
		{ nameof(HillshadeViewModel), typeof(OptionsPanel), typeof(Slider) },
		{ nameof(DevelopViewModel), typeof(EditorView), typeof(Button) },
		{ nameof(AssemblyCatalog), typeof(AboutView), typeof(Image) },
		{ nameof(RepositoryViewModel), typeof(RepositoryView), typeof(LoadingOverlay) },
		{ nameof(ExtensionFilter), typeof(ProgressView), typeof(ProgressBar) },
		{ nameof(BuilderListViewModel), typeof(BuilderListView), typeof(ComboBox) },
		{ nameof(PropertyListViewModel), typeof(PropertyListView), typeof(ItemsControl) },
		{ nameof(FeatureViewModel), typeof(FeatureView), typeof(Expander) },
		{ nameof(MessageDialogViewModel), typeof(MessageDialogView), typeof(Button) },
		{ nameof(FieldSelector), typeof(SelectionView), typeof(ComboBox) },
		{ nameof(TextSetting), typeof(TextSettingView), typeof(TextBox) },
		{ nameof(ValueViewModel), typeof(StringValueView), typeof(TextBox) },
		{ "bool", typeof(ToggleSettingsView), typeof(ToggleSwitch) },
		{ nameof(StaticFieldCollection<DayOfWeek>), typeof(ButtonPanelView), typeof(Button) },
	};

	/// <summary>
	/// The default arm builds the enum-set editor for the last row. The report page is taken from a
	/// new MainViewModel's current page.
	/// </summary>
	static object Create(string name) => name switch {
		nameof(ReportPageViewModel) => new MainViewModel().CurrentPage,
		nameof(ReportListViewModel) => new ReportListViewModel(),
		nameof(PackageSelectionViewModel) => new PackageSelectionViewModel(),
		nameof(Host) => new Host(),
		nameof(ReportCardViewModel) => new ReportCardViewModel(),
		nameof(ReportItemViewModel) => new ReportItemViewModel(),
		nameof(SourceWorkerListViewModel) => new SourceWorkerListViewModel(),
		nameof(SettingsViewModel) => new SettingsViewModel(),
		nameof(ExtensionsViewModel) => new ExtensionsViewModel(),
		nameof(HillshadeViewModel) => new HillshadeViewModel(),
		nameof(DevelopViewModel) => new DevelopViewModel(),
		nameof(AssemblyCatalog) => new AssemblyCatalog(),
		nameof(RepositoryViewModel) => new RepositoryViewModel(),
		nameof(ExtensionFilter) => new ExtensionFilter([], []),
		nameof(BuilderListViewModel) => new BuilderListViewModel([]),
		nameof(PropertyListViewModel) => new PropertyListViewModel(new object(), []),
		nameof(FeatureViewModel) => new FeatureViewModel(),
		nameof(MessageDialogViewModel) => new MessageDialogViewModel { Name = "Title", Description = "Text", Items = { new CommandItem("OK") } },
		nameof(FieldSelector) => ViewModelFactory.Create(new Box(typeof(DayOfWeek), DayOfWeek.Monday)),
		nameof(TextSetting) => ViewModelFactory.Create(new Box(typeof(int), 3)),
		nameof(ValueViewModel) => ViewModelFactory.Create(new Box(typeof(string), "x")),
		"bool" => ViewModelFactory.Create(new Box(typeof(bool), true)),
		_ => ViewModelFactory.Create(new Box(typeof(HashSet<DayOfWeek>), new HashSet<DayOfWeek>())),
	};

	[AvaloniaTheory, MemberData(nameof(Screens))]
	public void EachScreenGetsItsViewThroughTheAppTemplates(string viewModel, Type view, Type keyControl) {
		var window = Show(Create(viewModel));
		// The view must match exactly, so a subclass of the expected view does not count.
		var built = window.GetVisualDescendants().First(v => v.GetType() == view);
		Assert.Contains(built.GetVisualDescendants(), v => keyControl.IsInstanceOfType(v));
		AssertNoFallback(window);
	}

	[AvaloniaFact]
	public void ReportPageMapRendersAndPansWithADrag() {
		var window = Show(new MainWindow { DataContext = new MainViewModel() });
		var map = Find<MapControl>(window);
		map.Zoom = 2;
		// A forced render tick lays the map out before its bounds are read.
		AvaloniaHeadlessPlatform.ForceRenderTimerTick();
		var start = map.TranslatePoint(new Point(map.Bounds.Width / 2, map.Bounds.Height / 2), window)!.Value;
		var pan = map.Pan;
		window.MouseDown(start, MouseButton.Left);
		window.MouseMove(start + new Point(40, 20));
		window.MouseUp(start + new Point(40, 20), MouseButton.Left);
		// Zoom map units span the longer side, so the drag pans by the opposite of its share of it.
		var side = (float)Math.Max(map.Bounds.Width, map.Bounds.Height);
		// For example, with a 1200-pixel longer side, a 40,20 drag at zoom 2 moves the pan by
		// about -0.067,-0.033.
		Assert.Equal(pan - 2 / side * new System.Numerics.Vector2(40, 20), map.Pan);
	}

	[AvaloniaFact]
	public void ShellSwitchesPagesGoesBackAndHostsDialogsAndSnackbars() {
		var main = new MainViewModel();
		var shell = Find<ShellView>(Show(new MainWindow { DataContext = main }));
		// The two dialog hosts appear in this order. The cre-access host is also the one editors
		// open their dialogs in.
		Assert.Equal([@"global\sla", @"global\cre-access"], shell.GetVisualDescendants().OfType<DialogHost>().Select(h => h.Identifier));
		Assert.Equal("Root", Find<SnackbarHost>(shell).HostName);
		Find<PageHost>(shell);

		// "Earthquakes" shows the source worker list and "History" shows the settings view.
		main.SelectCommand.Execute("Earthquakes");
		Dispatcher.UIThread.RunJobs();
		Find<SourceWorkerListView>(shell);
		main.SelectCommand.Execute("History");
		Dispatcher.UIThread.RunJobs();
		Find<SettingsView>(shell);
		shell.RunAction("BrowseExtensions");
		Dispatcher.UIThread.RunJobs();
		Find<RepositoryView>(shell);
		AssertNoFallback(shell);

		// Back returns to the settings page, and earlier pages still leave a way back.
		shell.FindControl<Button>("BackButton")!.Command!.Execute(null);
		Dispatcher.UIThread.RunJobs();
		Find<SettingsView>(shell);
		Assert.True(main.CanGoBack);
	}

	[AvaloniaFact]
	public void CardPageHeaderShowsItsTitleAndThePageMenuNotTheRevisions() {
		var main = new MainViewModel();
		var host = Find<PageHost>(Show(new MainWindow { DataContext = main }));
		var page = (ReportPageViewModel)main.CurrentPage;
		page.NavigateTo(new Host());
		var card = new ReportCardViewModel();
		card.Items.Add(new ReportItemViewModel());
		page.NavigateTo(card);
		Dispatcher.UIThread.RunJobs();
		// The header shows the card's title, and its page menu has no items bound.
		Assert.Contains(host.GetVisualDescendants().OfType<TextBlock>(), t => t.Text == card.Title);
		Assert.Null(Find<Menu>(host).ItemsSource);
	}

	[AvaloniaFact]
	public void LeavingTheSettingsPageWritesTheSettingsFile() {
		// The settings path is global, so each run writes to a fresh temporary file.
		var path = Path.Combine(Directory.CreateTempSubdirectory().FullName, "Settings.json");
		global::App.Serialization.Properties.Settings.Default.SettingsPath = path;
		byte Saved() => System.Text.Json.JsonDocument.Parse(File.ReadAllText(path))
			.RootElement.GetProperty("HillshadeLayerOpacity").GetByte();
		var main = new MainViewModel();
		main.Select("History");
		var settings = (SettingsViewModel)main.CurrentPage;
		settings.HillshadePage.HillshadeOpacity = 90;
		// Leaving by selecting another page saves 90.
		main.Select("Reports");
		Assert.Equal(90, Saved());
		main.Select("History");
		settings.HillshadePage.HillshadeOpacity = 91;
		// Leaving by going back saves 91 as well.
		main.GoBack();
		Assert.Equal(91, Saved());
	}

	[AvaloniaFact]
	public async Task MessageDialogShowsInTheShellAndReturnsTheChosenButtonsResult() {
		var window = Show(new MainViewModel());
		var dialog = new MessageDialogViewModel { Name = "Errors", Description = "bad line" };
		// Archive buttons come before the item buttons, so Clear, which returns true, is the first
		// button.
		dialog.Archive.Add(new CommandItem("Clear", true));
		dialog.Items.Add(new CommandItem("Close", false));
		var result = DialogHostService.ShowDialog(dialog);
		Dispatcher.UIThread.RunJobs();

		var view = Find<MessageDialogView>(window);
		Assert.Equal(["Errors", "bad line"], view.GetVisualDescendants().OfType<TextBlock>().Take(2).Select(t => t.Text));
		Assert.Equal(["Clear", "Close"], view.GetVisualDescendants().OfType<Button>().Select(b => b.Content));
		Find<Button>(view).Command!.Execute(null);
		// The dialog returns true and is gone from the window.
		Assert.Equal(true, await result);
		Assert.Empty(window.GetVisualDescendants().OfType<MessageDialogView>());
	}
}
