namespace Pellaren.EEW;

/// <summary>
/// The key of a report or feature tag, compared by its text.
/// </summary>
public readonly record struct TagTypeKey(string Name) {
	public static implicit operator TagTypeKey(string name) => new(name);

	/// <summary>Returns the key text.</summary>
	public override string ToString() => Name ?? "";
}
