using System.Diagnostics;

namespace Pellaren.EEW.Features;

/// <summary>
/// A map or report feature: its representation (e.g. a <see cref="Geometry"/>) and its tags.
/// </summary>
[DebuggerTypeProxy(typeof(FeatureDebugView))]
public class Feature(object? representation) : Dictionary<TagTypeKey, object?> {
	public object? Representation { get; } = representation;

	public void CopyTo(KeyValuePair<TagTypeKey, object?>[] array, int index) => ((ICollection<KeyValuePair<TagTypeKey, object?>>)this).CopyTo(array, index);
}
