using System.Diagnostics;
using System.Reflection;
using System.Runtime.Loader;
using App.Views;
using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Headless;
using PackageBrowser;
using Xunit;

namespace Pellaren.EEW.Tests.Flows;

// Avalonia sets up one application per process and the headless test app holds it, so the program starts here in
// a fresh copy of the assemblies (own load context, own statics), built as the program builds it, on a new HOME.
public class StartTests {
	sealed class FreshCopy(string path) : AssemblyLoadContext {
		readonly AssemblyDependencyResolver _resolver = new(path);
		protected override Assembly? Load(AssemblyName name) => _resolver.ResolveAssemblyToPath(name) is { } p ? LoadFromAssemblyPath(p) : null;
	}

	static readonly string Home = Directory.CreateTempSubdirectory("eew-home").FullName;
	static readonly string Logs = Path.Combine(Home, ".local/share/PellarenEEW/Logs");
	static readonly Lazy<object> Started = new(() => {
		var path = typeof(StartTests).Assembly.Location;
		return new FreshCopy(path).LoadFromAssemblyPath(path).GetType(typeof(StartTests).FullName!)!
			.GetMethod(nameof(Start), BindingFlags.NonPublic | BindingFlags.Static)!.Invoke(null, [Home])!;
	});

	static object Start(string home) {
		var user = Environment.GetEnvironmentVariable("HOME");
		Environment.SetEnvironmentVariable("HOME", home);
		var env = new global::App.AppEnvironment();
		Environment.SetEnvironmentVariable("HOME", user);
		var lifetime = new ClassicDesktopStyleApplicationLifetime();
		Desktop.DesktopLauncher.Configure(env).UseHeadless(new() { UseHeadlessDrawing = false }).SetupWithLifetime(lifetime);
		var shell = Assert.IsType<ShellView>(lifetime.MainWindow!.Content);
		Assert.IsType<MainViewModel>(shell.DataContext);
		Trace.TraceInformation("started");
		lifetime.Shutdown();
		return typeof(global::App.Serialization.MainApplication).Assembly;
	}

	[Fact]
	public void The_program_opens_the_shell_logs_and_keeps_its_settings_in_the_users_folders() {
		_ = Started.Value;
		Assert.Contains("started", File.ReadAllText(Path.Combine(Logs, "Log.txt")));
		Assert.True(File.Exists(Path.Combine(Home, ".config/PellarenEEW/Settings.json")));
	}

	// The handler that the start subscribed to AppDomain.UnhandledException, called as the runtime calls it
	// (a real unhandled exception would end the test run).
	[Fact]
	public void An_unhandled_exception_writes_a_crash_report_with_its_sections() {
		var handler = (UnhandledExceptionEventHandler)((Assembly)Started.Value).GetType("App.Serialization.CrashReporter+Handlers")!
			.GetField("DomainExceptionHandler")!.GetValue(null)!;
		handler(AppDomain.CurrentDomain, new(new InvalidOperationException("crash test"), true));
		var report = Directory.GetFiles(Logs, "Exception.*.txt").Select(File.ReadAllText).Single(r => r.Contains("crash test"));
		Assert.StartsWith("System.InvalidOperationException: crash test", report);
		foreach (var section in new[] { "Date: ", "Memory information:", "Assemblies:", "Platform:", "Operating System Information:", "Process information:", "Thread information:" })
			Assert.Contains(section, report);
	}
}
