/*
 * Saves a GeneratorContext filled with extension info, build requests, map settings and developer
 * settings through SaveToFile. It reads the file back through the private static LoadFromFile,
 * reached by reflection, and compares the values one by one.
 */
using Avalonia.Headless.XUnit;
using System.Reflection;
using App.Serialization;
using Components;
using Pellaren.EEW.Extensions;
using Xunit;

namespace Pellaren.EEW.Tests.App;

/// <summary>
/// Sharing the "Settings file" collection with the other classes that touch the settings file keeps
/// xUnit from running them in parallel.
/// </summary>
[Collection("Settings file")]
public class SettingsTests {
	[AvaloniaFact] // the test app must be up first: its start sets the settings path too
	public void Every_saved_setting_survives_a_save_and_a_load() {
		var path = Path.Combine(Directory.CreateTempSubdirectory().FullName, "Settings.json");
		// A fresh temp file as the settings path keeps this test from reading or overwriting
		// another test's file.
		global::App.Serialization.Properties.Settings.Default.SettingsPath = path;
		var request = new BuildRequest("Feed, ext_Feed", new Dictionary<string, byte[]> { ["Path"] = [1, 2, 3] }) {
			Name = "Local feed",
			Priority = 4,
			ObjectProperties = { ["Volume"] = [7] },
		};
		var saved = new GeneratorContext {
			Extensions = [new ExtensionInfo { AssemblyName = "ext_Feed", Version = new(1, 2), Hash = [5, 6], Title = "Feed", CultureName = "en" }],
			ExtensionsConfig = { ["Sources, App"] = [request, new BuildRequest("Clock, App", true)] },
			IsHillshadeLayerEnabled = false,
			HillshadeLayerOpacity = 200,
			MapTileSource = TileSourceKind.FanStudio,
			IsDeveloperOptionsVisible = true,
			HotReloadExtensionPaths = ["/tmp/ext"],
		};
		saved.SaveToFile();

		var loaded = (GeneratorContext)typeof(GeneratorContext).GetMethod("LoadFromFile", BindingFlags.NonPublic | BindingFlags.Static)!.Invoke(null, null)!;

		var extension = Assert.Single(loaded.Extensions);
		Assert.Equal(("ext_Feed", new Version(1, 2), "Feed", "en"), (extension.AssemblyName, extension.Version, extension.Title, extension.CultureName));
		Assert.Equal([5, 6], extension.Hash);
		var requests = loaded.ExtensionsConfig["Sources, App"];
		Assert.Equal(2, requests.Count);
		var back = requests.Single(r => !r.IsRemoval);
		// Besides equality, the name, priority and object properties are compared separately.
		Assert.Equal(request, back);
		Assert.Equal(("Local feed", 4), (back.Name, back.Priority));
		Assert.Equal([7], back.ObjectProperties["Volume"]);
		Assert.Contains(new BuildRequest("Clock, App", true), requests);
		Assert.False(loaded.IsHillshadeLayerEnabled);
		Assert.Equal(200, loaded.HillshadeLayerOpacity);
		Assert.Equal(TileSourceKind.FanStudio, loaded.MapTileSource);
		Assert.True(loaded.IsDeveloperOptionsVisible);
		Assert.Equal(["/tmp/ext"], loaded.HotReloadExtensionPaths);
	}
}
