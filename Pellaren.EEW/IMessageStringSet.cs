namespace Pellaren.EEW;

/// <summary>
/// A node of a localized string tree: strings and sub-sets by key.
/// </summary>
public interface IMessageStringSet {
	string? GetString(string key);
	IMessageStringSet? GetStringSet(string key);

	/// <exception cref="KeyNotFoundException">No string has this key.</exception>
	string GetStringRequired(string key) => GetString(key) ?? throw new KeyNotFoundException($"No string '{key}'.");

	/// <exception cref="KeyNotFoundException">No set has this key.</exception>
	IMessageStringSet GetStringSetRequired(string key) => GetStringSet(key) ?? throw new KeyNotFoundException($"No string set '{key}'.");
}
