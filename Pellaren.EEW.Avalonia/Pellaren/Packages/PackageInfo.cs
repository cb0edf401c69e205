/*
 * Parses the repository's JSON, laid out as described below, into immutable records. ReadList
 * builds a PackageInfo for each array entry, with a PlatformPackageInfo for each platform key.
 * ReadVersion builds a VersionInfo whose file sources resolve against baseUri. Optional
 * dependencies, files, metadata and versions become empty when absent. A missing required property
 * makes GetProperty throw KeyNotFoundException.
 */
using System.Collections.ObjectModel;
using System.Text.Json;

namespace Pellaren.Packages;

// Repository files, all JSON, beside the package list (PackageList.json):
//   PackageList.json                       [ { "id", "platforms": { <platform>: { "name", "latestVersion": <version> } } } ]
//   <id>/<name>/PackageInfo.json           { "name", "latestVersion": <version>, "versions": [ "1.0.0", ... ] }
//   <id>/<name>/<version>/VersionInfo.json <version> = { "version", "dependencies": [ { "id", "version" } ],
//                                            "metadata": { "DisplayName": { <culture>: text } , ... },
//                                            "files": [ { "name", "sha256" } ] }; files sit beside VersionInfo.json.
public sealed class PackageInfoCollection(IList<PackageInfo> list) : ReadOnlyCollection<PackageInfo>(list);

public sealed record PackageInfo(string Id, IReadOnlyDictionary<string, PlatformPackageInfo> Platforms);

/// <summary>
/// Versions is empty when the JSON has no "versions" array.
/// </summary>
public sealed record PlatformPackageInfo(string Name, VersionInfo LatestVersion, IList<string> Versions);

public sealed record VersionInfo(string Version, DependencyInfo[] Dependencies, IDictionary<string, LocalizedMetadataValueCollection> Metadata, PackageFileInfo[] Files);

public sealed record DependencyInfo(string Id, string Version);

public sealed record PackageFileInfo(string Name, Uri Source, string? Sha256);

public sealed record LocalizedMetadataValue(string Value, string Culture);

/// <summary>Metadata texts by culture name ("" is the invariant text).</summary>
public sealed class LocalizedMetadataValueCollection : Dictionary<string, LocalizedMetadataValue>;

static class PackageJson {
	/// <summary>
	/// The same baseUri goes unchanged to every platform's latest version, so all their file
	/// sources resolve against it. A platform key repeated within one package makes ToDictionary
	/// throw.
	/// </summary>
	public static PackageInfoCollection ReadList(JsonElement e, Uri baseUri) =>
		new(e.EnumerateArray().Select(p => new PackageInfo(
			p.GetProperty("id").GetString()!,
			p.GetProperty("platforms").EnumerateObject().ToDictionary(x => x.Name, x => ReadPlatform(x.Value, baseUri))
		)).ToList());

	public static PlatformPackageInfo ReadPlatform(JsonElement e, Uri baseUri) => new(
		e.GetProperty("name").GetString()!,
		ReadVersion(e.GetProperty("latestVersion"), baseUri),
		e.TryGetProperty("versions", out var v) ? v.EnumerateArray().Select(x => x.GetString()!).ToList() : []
	);

	public static VersionInfo ReadVersion(JsonElement e, Uri baseUri) => new(
		e.GetProperty("version").GetString()!,
		Array(e, "dependencies", d => new DependencyInfo(d.GetProperty("id").GetString()!, d.GetProperty("version").GetString()!)),
		e.TryGetProperty("metadata", out var m)
			? m.EnumerateObject().ToDictionary(x => x.Name, x => {
				var c = new LocalizedMetadataValueCollection();
				foreach (var t in x.Value.EnumerateObject()) c[t.Name] = new(t.Value.GetString()!, t.Name);
				return c;
			})
			: [],
		Array(e, "files", f => {
			string name = f.GetProperty("name").GetString()!;
			// The name is escaped whole, so "my file.zip" becomes "my%20file.zip", and a "/" in it
			// can't reach a subfolder. baseUri must end in "/", or relative resolution replaces
			// its last segment.
			return new PackageFileInfo(name, new Uri(baseUri, Uri.EscapeDataString(name)), f.TryGetProperty("sha256", out var h) ? h.GetString() : null);
		})
	);

	/// <summary>
	/// A missing property gives an empty array; a present property that isn't an array makes
	/// EnumerateArray throw InvalidOperationException.
	/// </summary>
	static T[] Array<T>(JsonElement e, string name, Func<JsonElement, T> read) =>
		e.TryGetProperty(name, out var a) ? a.EnumerateArray().Select(read).ToArray() : [];
}
