/*
 * Picks the most compact localized entry that a requested length allows. It tries Tiny, Narrow,
 * Medium and Wide in that order, stops at the first entry present, and falls back to FullLength as
 * the required last resort. One method returns a string, the other a nested string set, and both
 * follow the same order.
 */
using System.Text;

namespace Pellaren.EEW.TaggedProperties;

static class LocalizedResourceExtensions {
	public static string GetStringRequiredOfLength(this IMessageStringSet res, TaggedPropertyLength length) {
		// Each test is a ceiling. A Narrow request skips Tiny and starts at Narrow, and if Narrow,
		// Medium and Wide are all absent it ends at FullLength.
		if (length <= TaggedPropertyLength.Tiny) {
			var ms = res.GetString(nameof(TaggedPropertiesResources.Tiny));
			if (ms != null) return ms;
		}
		if (length <= TaggedPropertyLength.Narrow) {
			var ms = res.GetString(nameof(TaggedPropertiesResources.Narrow));
			if (ms != null) return ms;
		}
		if (length <= TaggedPropertyLength.Medium) {
			var ms = res.GetString(nameof(TaggedPropertiesResources.Medium));
			if (ms != null) return ms;
		}
		if (length <= TaggedPropertyLength.Wide) {
			var ms = res.GetString(nameof(TaggedPropertiesResources.Wide));
			if (ms != null) return ms;
		}
		return res.GetStringRequired(nameof(TaggedPropertiesResources.FullLength));
	}

	public static IMessageStringSet GetStringSetRequiredOfLength(this IMessageStringSet res, TaggedPropertyLength length) {
		if (length <= TaggedPropertyLength.Tiny) {
			var ms = res.GetStringSet(nameof(TaggedPropertiesResources.Tiny));
			if (ms != null) return ms;
		}
		if (length <= TaggedPropertyLength.Narrow) {
			var ms = res.GetStringSet(nameof(TaggedPropertiesResources.Narrow));
			if (ms != null) return ms;
		}
		if (length <= TaggedPropertyLength.Medium) {
			var ms = res.GetStringSet(nameof(TaggedPropertiesResources.Medium));
			if (ms != null) return ms;
		}
		if (length <= TaggedPropertyLength.Wide) {
			var ms = res.GetStringSet(nameof(TaggedPropertiesResources.Wide));
			if (ms != null) return ms;
		}
		return res.GetStringSetRequired(nameof(TaggedPropertiesResources.FullLength));
	}
}
