/*
 * Reads an extension package's identity from its dll without keeping the assembly loaded.
 * ResolveDllAsync checks the assembly name, loads the dll into a collectible load context, reads
 * the title, description and neutral-language attributes, hashes the whole package directory and
 * then unloads the context. ExtensionInfo carries the result and derives the display name and its
 * culture from those values.
 */
using System.Globalization;
using System.Reflection;
using System.Runtime.Loader;
using System.Security.Cryptography;
using System.Text.Json.Serialization;
using Pellaren.EEW.MapElement;

namespace Pellaren.EEW.Extensions;

/// <summary>What the app offers extensions: the elements drawn on the map.</summary>
public interface IExtensionContext {
	ICollection<MapFeatureElement> GetMapElements();
	/// <summary>Frees an element taken off the map.</summary>
	void ReleaseMapElement(MapFeatureElement element);
}

/// <summary>An extension package: its assembly, version, content hash and the texts its assembly declares.</summary>
public sealed class ExtensionInfo {
	public string AssemblyName { get; init; } = "";
	public Version? Version { get; init; }
	public byte[] Hash { get; init; } = [];
	public string? Title { get; init; }
	public string? Description { get; init; }
	/// <summary>The language of <see cref="Title"/> and <see cref="Description"/>.</summary>
	public string CultureName { get; init; } = "";

	[JsonIgnore] public bool HasExplicitDisplayName => !string.IsNullOrEmpty(Title);
	/// <summary>
	/// A null or empty Title falls back to the assembly name.
	/// </summary>
	[JsonIgnore] public string DisplayName => HasExplicitDisplayName ? Title! : AssemblyName;
	/// <summary>
	/// A title is taken to be in the assembly's declared language, while the assembly name is
	/// untranslated text and so is marked invariant.
	/// </summary>
	[JsonIgnore] public CultureInfo DisplayNameCulture => HasExplicitDisplayName ? DescriptionCulture : CultureInfo.InvariantCulture;
	[JsonIgnore] public CultureInfo DescriptionCulture => SharedCultures.Get(CultureName);
}

public class ExtensionResolver {
	/// <summary>
	/// Reads an extension's info from its dll (loaded aside and unloaded again); the hash covers every
	/// file of <paramref name="dir"/>.
	/// </summary>
	public async Task<ExtensionInfo> ResolveDllAsync(string dllPath, DirectoryInfo dir, string assemblyName, CancellationToken cancellationToken) {
		var name = System.Reflection.AssemblyName.GetAssemblyName(dllPath);
		// The name check ignores case, and a mismatch throws before anything is loaded.
		if (!string.Equals(name.Name, assemblyName, StringComparison.OrdinalIgnoreCase))
			throw new BadImageFormatException($"{dllPath}: assembly {name.Name}, expected {assemblyName}.");
		// The context is collectible (second argument true), which the Unload call in the finally
		// block requires.
		var context = new AssemblyLoadContext(null, true);
		ExtensionInfo info;
		try {
			using (var stream = File.OpenRead(dllPath)) {
				var assembly = context.LoadFromStream(stream);
				info = new ExtensionInfo {
					AssemblyName = name.Name!,
					Version = name.Version,
					Hash = await HashAsync(dir, cancellationToken).ConfigureAwait(false),
					Title = ReadAttribute(assembly, typeof(AssemblyTitleAttribute)),
					Description = ReadAttribute(assembly, typeof(AssemblyDescriptionAttribute)),
					CultureName = ReadAttribute(assembly, typeof(System.Resources.NeutralResourcesLanguageAttribute)) ?? "",
				};
			}
		}
		finally {
			context.Unload();
		}
		return info;
	}

	static string? ReadAttribute(Assembly assembly, Type type) =>
		assembly.GetCustomAttributesData().FirstOrDefault(a => a.AttributeType.FullName == type.FullName)?.ConstructorArguments.FirstOrDefault().Value as string;

	static async Task<byte[]> HashAsync(DirectoryInfo dir, CancellationToken cancellationToken) {
		using var hash = IncrementalHash.CreateHash(HashAlgorithmName.SHA256);
		// Sorting full paths ordinally makes the hash independent of enumeration order. Each file
		// adds its relative path and then its bytes, so renaming or moving a file also changes the
		// hash.
		foreach (var file in dir.EnumerateFiles("*", SearchOption.AllDirectories).OrderBy(f => f.FullName, StringComparer.Ordinal)) {
			hash.AppendData(System.Text.Encoding.UTF8.GetBytes(Path.GetRelativePath(dir.FullName, file.FullName)));
			hash.AppendData(await File.ReadAllBytesAsync(file.FullName, cancellationToken).ConfigureAwait(false));
		}
		return hash.GetHashAndReset();
	}
}
