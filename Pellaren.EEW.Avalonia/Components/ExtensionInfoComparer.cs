/*
 * Treats two ExtensionInfo values as equal when their AssemblyName strings match by ordinal
 * comparison ignoring case, so collections keyed by it hold one entry per assembly.
 */
using Pellaren.EEW.Extensions;
using System;
using System.Collections.Generic;

namespace Components {
	sealed class ExtensionInfoComparer : IEqualityComparer<ExtensionInfo> {
		public static readonly ExtensionInfoComparer Default = new();

		public bool Equals(ExtensionInfo? x, ExtensionInfo? y) {
			string? xa = x?.AssemblyName;
			string? ya = y?.AssemblyName;
			// Two nulls, or two null names, compare equal.
			return string.Equals(xa, ya, StringComparison.OrdinalIgnoreCase);
		}

		public int GetHashCode(ExtensionInfo obj) {
			return obj.AssemblyName.GetHashCode(StringComparison.OrdinalIgnoreCase);
		}
	}
}
