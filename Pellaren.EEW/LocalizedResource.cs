using System.Globalization;
using System.Reflection;
using System.Text.Json;

namespace Pellaren.EEW;

/// <summary>
/// The localized string tree of a culture. For the culture and then each parent up to the invariant
/// culture it asks <see cref="Provider"/> first, then the JSON resources that the loaded assemblies
/// embed (named "*Resources.json" for the invariant culture, "*Resources.&lt;culture&gt;.json" otherwise).
/// Earlier sources win key by key; the sets of all sources are merged.
/// </summary>
public sealed class LocalizedResource : IDisposable {
	static readonly Dictionary<Assembly, ILookup<string, JsonElement>> s_embedded = [];
	static readonly Dictionary<string, JsonElement?> s_provided = [];
	static Func<CultureInfo, Stream?>? s_provider;

	/// <summary>
	/// The app's resources: a JSON tree for a culture, or null. Asked before the embedded resources.
	/// </summary>
	public static Func<CultureInfo, Stream?>? Provider {
		get => s_provider;
		set { lock (s_provided) { s_provider = value; s_provided.Clear(); } }
	}

	public IMessageStringSet RootMessageStringSet { get; }

	public LocalizedResource(string path, CultureInfo culture) : this(path, ref culture) { }

	/// <param name="path">Keys of nested sets separated by '/'; "" is the root.</param>
	/// <param name="culture">Replaced by the most specific culture that has resources.</param>
	public LocalizedResource(string path, ref CultureInfo culture) {
		var layers = new List<JsonElement>();
		CultureInfo? found = null;
		for (var c = culture; ; c = c.Parent) {
			int count = layers.Count;
			if (GetProvided(c) is JsonElement p) layers.Add(p);
			foreach (var a in AppDomain.CurrentDomain.GetAssemblies()) layers.AddRange(GetEmbedded(a)[c.Name]);
			if (layers.Count > count) found ??= c;
			if (c.Name.Length == 0) break;
		}
		culture = found ?? culture;
		IMessageStringSet set = new JsonStringSet([.. layers]);
		foreach (var key in path.Split('/', StringSplitOptions.RemoveEmptyEntries)) set = set.GetStringSetRequired(key);
		RootMessageStringSet = set;
	}

	public static LocalizedResource GetInstance(CultureInfo culture) => new("", culture);

	public void Dispose() { }

	static JsonElement? GetProvided(CultureInfo culture) {
		lock (s_provided) {
			if (s_provider is null) return null;
			if (!s_provided.TryGetValue(culture.Name, out var tree)) {
				using var stream = s_provider(culture);
				s_provided[culture.Name] = tree = stream is null ? null : Parse(stream);
			}
			return tree;
		}
	}

	static ILookup<string, JsonElement> GetEmbedded(Assembly assembly) {
		lock (s_embedded) {
			if (s_embedded.TryGetValue(assembly, out var trees)) return trees;
			var list = new List<(string, JsonElement)>();
			if (!assembly.IsDynamic) {
				foreach (var name in assembly.GetManifestResourceNames()) {
					if (!name.EndsWith(".json", StringComparison.Ordinal)) continue;
					var stem = name[..^5];
					int i = stem.LastIndexOf("Resources", StringComparison.Ordinal);
					if (i < 0 || (i + 9 < stem.Length && stem[i + 9] != '.')) continue;
					using var stream = assembly.GetManifestResourceStream(name)!;
					if (Parse(stream) is JsonElement tree) list.Add((i + 9 < stem.Length ? stem[(i + 10)..] : "", tree));
				}
			}
			return s_embedded[assembly] = list.ToLookup(t => t.Item1, t => t.Item2, StringComparer.OrdinalIgnoreCase);
		}
	}

	static JsonElement? Parse(Stream stream) {
		var root = JsonDocument.Parse(stream).RootElement;
		return root.ValueKind == JsonValueKind.Object ? root.Clone() : null;
	}

	sealed class JsonStringSet(JsonElement[] layers) : IMessageStringSet {
		public string? GetString(string key) {
			foreach (var layer in layers) {
				if (layer.TryGetProperty(key, out var v) && v.ValueKind == JsonValueKind.String) return v.GetString();
			}
			return null;
		}

		public IMessageStringSet? GetStringSet(string key) {
			JsonElement[] sets = [.. layers.Select(l => l.TryGetProperty(key, out var v) ? v : default).Where(v => v.ValueKind == JsonValueKind.Object)];
			return sets.Length == 0 ? null : new JsonStringSet(sets);
		}
	}
}
