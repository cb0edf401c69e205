/*
 * Sets up the Avalonia application. Initialize records this object as the shared instance,
 * prepares the data and log folders, the settings path and a trace log file, loads localized
 * resources and the XAML, then starts a report generator on a background task and hands it to the
 * component registry. When the framework is ready, it builds the main view for a desktop window or
 * a single-view platform, loads the saved extensions and keeps the view's storage provider. In
 * design mode the folders, logging and generator are skipped, so ReportHost stays null.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Data.Core.Plugins;
using Avalonia.Markup.Xaml;
using Avalonia.Platform.Storage;
using App.Views;
using PackageBrowser;

namespace App.Serialization;

public partial class MainApplication : Application {

	private static MainApplication _instance;
	public static MainApplication Instance {
		get {
			// Reading Instance before Initialize has run throws InvalidOperationException.
			return _instance ?? throw new System.InvalidOperationException();
		}
	}

	private readonly ILocalizationInfo _services;
	public ILocalizationInfo Services {
		get {
			return _services;
		}
	}

	public ReportCore.ReportGenerator ReportHost {
		get;
		private set;
	}

	public IStorageProvider StorageProvider {
		get;
		private set;
	}

	public string LogDirectory {
		get;
		private set;
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	[System.Obsolete("Used in designer only. Use the parametered constructor instead.")]
	public MainApplication() : this(new DefaultLocalizationInfo()) { }

	public MainApplication(ILocalizationInfo services) {
		_services = services;
	}

	public override void Initialize() {
		_instance = this;
		if (!Avalonia.Controls.Design.IsDesignMode) {
			LogDirectory = Services.LogPath;
			CrashReporter.InstallHandlers();
			Directory.CreateDirectory(Services.DataPath);
			Properties.Settings.Default.SettingsPath = Path.Combine(Services.DataPath, "Settings.json");
			string appDataFolderPath = Services.LogPath;
			// With a null LogPath no trace file is written; otherwise Log.txt is overwritten on
			// each start, and AutoFlush writes every entry to disk at once.
			if (appDataFolderPath != null) {
				Directory.CreateDirectory(appDataFolderPath);
				Trace.AutoFlush = true;
				Trace.Listeners.Add(new TextWriterTraceListener(new StreamWriter(Path.Combine(appDataFolderPath, "Log.txt"), false, Pellaren.EEW.SharedSettings.Encoding)));
			}
		}
		// Resources are set before the XAML loads, in design mode as well.
		Pellaren.EEW.Core.Localization.InitResources(new LocalizedFileResourceManager());
		AvaloniaXamlLoader.Load(this);
		if (Avalonia.Controls.Design.IsDesignMode) return;
		{
			var reportHost = new ReportCore.ReportGenerator(Services.CreateAudioOutput());
			reportHost.SetReportGeneratorContext(GeneratorContext.Instance);
			reportHost.SetTTSMessageGeneratorContext(GeneratorContext.Instance);
			ReportHost = reportHost;
			Registries.ComponentStore.Instance.Registry = new Registries.ComponentRegistry(reportHost);
			// The generator runs on the thread pool with no cancellation, until the process ends.
			Task.Run(() => ReportHost.Run(CancellationToken.None));
		}
	}

	public override void OnFrameworkInitializationCompleted() {
		Visual mainView = null;
		if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop) {
			DisableAvaloniaDataAnnotationValidation();
			var window = new MainWindow {
				DataContext = new MainViewModel(),
			};
			desktop.MainWindow = window;
			mainView = window;
			// Settings changed on the pages are only kept in memory until then.
			desktop.Exit += (_, _) => GeneratorContext.Instance.SaveToFile();
		}
		else if (ApplicationLifetime is ISingleViewApplicationLifetime singleViewPlatform) {
			var view = new ShellView {
				DataContext = new MainViewModel(),
			};
			singleViewPlatform.MainView = view;
			mainView = view;
		}
		base.OnFrameworkInitializationCompleted();
		// ReportHost is only set outside design mode, so extensions never load in the designer.
		if (ReportHost != null) LoadExtensions();

		TopLevel topLevel = TopLevel.GetTopLevel(mainView);
		// If neither lifetime matched, mainView is null, no top level is found, and
		// StorageProvider stays null.
		if (topLevel == null) return;
		StorageProvider = topLevel.StorageProvider;
	}

	/// <summary>
	/// Registers the extensions kept in the settings, then composes them with the app's own
	/// collectors, which builds the saved components.
	/// </summary>
	private static void LoadExtensions() {
		foreach (var extension in GeneratorContext.Instance.Extensions)
			Components.ExtensionManager.Instance.GetOrCreateEntry(extension);
		// The continuation runs only when loading faults, and traces the exception.
		Task.Run(Components.ExtensionManager.Instance.LoadAsync).ContinueWith(t => Trace.TraceError("Loading extensions failed: {0}", t.Exception), TaskContinuationOptions.OnlyOnFaulted);
	}

	private static void DisableAvaloniaDataAnnotationValidation() {
		// The matches are copied first, because removing items while enumerating the same
		// collection would throw.
		DataAnnotationsValidationPlugin[] array = BindingPlugins.DataValidators.OfType<DataAnnotationsValidationPlugin>().ToArray();
		for (int i = 0; i < array.Length; i++) {
			DataAnnotationsValidationPlugin item = array[i];
			BindingPlugins.DataValidators.Remove(item);
		}
	}
}
