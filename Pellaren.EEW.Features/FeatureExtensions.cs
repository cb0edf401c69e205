/*
 * Extension helpers on Feature that find a representation of a requested type and read tag values
 * with a type check. The representation lookup tries the feature itself, then the feature stored
 * under the At tag, and returns whichever feature matched, or null.
 */
using Pellaren.Common.Compat;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Pellaren.EEW.Features {
	public static class FeatureExtensions {

		[return: NotNullIfNotNull("representation")]
		public static Feature? GetFeatureOfRepresentation<T>(this Feature f, out T representation) {
			ThrowHelper.ThrowIfNull(f);
			if (f.Representation is T t1) { representation = t1; return f; }
			// Only one level is followed: the At feature's own At tag is never examined.
			if (f.TryGetValue(SpecialTagTypeKeys.At, out Feature? superFeature) && superFeature.Representation is T t2) { representation = t2; return superFeature; }
			representation = default!;
			return null;
		}

		public static bool TryGetValue<T>(this Feature f, TagTypeKey key, [NotNullWhen(true)] out T? value) {
			ThrowHelper.ThrowIfNull(f);
			if (!f.TryGetValue(key, out object? obj)) { value = default; return false; }
			// A value of another type gives false, the same as a missing key.
			if (obj is T t) { value = t; return true; }
			value = default; return false;
		}
		public static IEnumerable<T> GetValues<T>(this Feature f, TagTypeKey key) {
			ThrowHelper.ThrowIfNull(f);
			if (!f.TryGetValue(key, out object? obj)) return Array.Empty<T>();
			return ValueHelpers.GetValues<T>(obj);
		}
	}
}
