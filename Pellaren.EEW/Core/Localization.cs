using System.Globalization;
using System.Reflection;

namespace Pellaren.EEW.Core;

public static class Localization {
	static readonly AsyncLocal<LocalizationScope?> s_scope = new();

	/// <summary>Makes <paramref name="manager"/> the app's resources, asked before the embedded ones.</summary>
	public static void InitResources(JSONFileLocalizedResourceManager manager) {
		LocalizedResource.Provider = manager.OpenCulture;
	}

	/// <summary>
	/// Opens a scope for reading an assembly's localized texts (display names, descriptions);
	/// the scope records the culture of the text returned last.
	/// </summary>
	public static LocalizationScope EnterAssemblyScope(Assembly assembly) => s_scope.Value = new LocalizationScope(s_scope.Value);

	/// <summary>Called by localized attributes with the culture of the text they return.</summary>
	public static void ReportReturnedCulture(CultureInfo culture) {
		if (s_scope.Value is { } scope) scope.LastReturnedCulture = culture;
	}

	public sealed class LocalizationScope(LocalizationScope? outer) : IDisposable {
		internal CultureInfo? LastReturnedCulture { get; set; }

		/// <summary>The culture of the text returned last in this scope (invariant for a text that is not
		/// localized); reading it resets it.</summary>
		public CultureInfo ReadLastReturnedCulture() {
			var c = LastReturnedCulture ?? CultureInfo.InvariantCulture;
			LastReturnedCulture = null;
			return c;
		}

		public void Dispose() => s_scope.Value = outer;
	}
}

/// <summary>
/// Resources held as JSON string trees, one file per culture: "Resources.json" for the invariant
/// culture, "Resources.&lt;culture&gt;.json" otherwise.
/// </summary>
public abstract class JSONFileLocalizedResourceManager {
	/// <summary>The stream of a resource, or null when there is none.</summary>
	protected abstract Stream Open(string type, string name);

	/// <summary>The stream of a resource by its path ("type" + separator + "name", or a name).</summary>
	protected virtual Stream Open(string path) => Open("", path);

	internal Stream? OpenCulture(CultureInfo culture) => Open(culture.Name.Length == 0 ? "Resources.json" : $"Resources.{culture.Name}.json");
}
