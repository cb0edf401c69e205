using App.Serialization;

namespace PackageBrowser;

static class InternalStrings {
	/// <summary>Follows a dependency's id; {0} is its version.</summary>
	public static string DependencyInfo_VersionFormat => LocalizeExtension.Localize(nameof(DependencyInfo_VersionFormat));
	public static string CommonUpgradeOptions_PrevVersion => LocalizeExtension.Localize(nameof(CommonUpgradeOptions_PrevVersion));
}

static class CollectionExtensions {
	/// <summary>Like List.BinarySearch: the index of an equal item, else the complement of the insertion point.</summary>
	public static int BinarySearch<T>(this IList<T> list, T item, IComparer<T> comparer) {
		int lo = 0, hi = list.Count - 1;
		while (lo <= hi) {
			int mid = lo + (hi - lo) / 2;
			int c = comparer.Compare(list[mid], item);
			if (c == 0) return mid;
			if (c < 0) lo = mid + 1; else hi = mid - 1;
		}
		return ~lo;
	}

	public static void FromEnumerable<T>(this ICollection<T> collection, IEnumerable<T> items) {
		collection.Clear();
		foreach (var item in items) collection.Add(item);
	}
}
