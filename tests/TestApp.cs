using App.Serialization;
using Avalonia;
using Avalonia.Headless;

[assembly: AvaloniaTestApplication(typeof(Pellaren.EEW.Tests.TestApp))]

namespace Pellaren.EEW.Tests;

/// <summary>The program's own application (MainApplication.axaml's styles, resources and view locators) over a temporary data folder.</summary>
public class TestApp : MainApplication
{
    public TestApp() : base(new TestEnvironment()) { }

    // The app's resource manager finds nothing (its paths are hidden) but asks Avalonia's asset loader, which the
    // headless session swaps per test; tests that localize off the UI thread would race that, so it is left out.
    public override void Initialize() {
        base.Initialize();
        LocalizedResource.Provider = null;
    }

    public static AppBuilder BuildAvaloniaApp() =>
        AppBuilder.Configure<TestApp>().UseHeadless(new AvaloniaHeadlessPlatformOptions()).UseFallbackFontManager();
}

sealed class TestEnvironment : ILocalizationInfo
{
    static readonly string Root = Directory.CreateTempSubdirectory("eew-tests").FullName;
    public string BasePath => Root;
    public string AssetsDirectory => Root;
    public string CachePath => Path.Combine(Root, "cache");
    public string TempPath => Path.Combine(Root, "temp");
    public string DataPath => Path.Combine(Root, "data");
    public Framework.AudioOutput CreateAudioOutput() => Voice;
    /// <summary>What the app's report host speaks.</summary>
    public static readonly Flows.RecordingVoice Voice = new();
}
