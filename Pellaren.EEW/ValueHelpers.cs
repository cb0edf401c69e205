using System.Collections;

namespace Pellaren.EEW;

public static class ValueHelpers {
	/// <summary>
	/// A tag value may be one value or a collection: yields the value if it is a <typeparamref name="T"/>,
	/// else the <typeparamref name="T"/> items of a non-string collection.
	/// </summary>
	public static IEnumerable<T> GetValues<T>(object? value) {
		if (value is T t) return [t];
		if (value is IEnumerable e and not string) return e.OfType<T>();
		return [];
	}
}
