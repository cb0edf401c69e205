/*
 * Treats a member as browsable unless it has a BrowsableAttribute with Browsable set to false.
 */
using System.ComponentModel;
using System.Reflection;

namespace PropertyBindings {
	internal static class BrowsableExtensions {
		public static bool IsBrowsable(this MemberInfo member) {
			var attribute = member.GetCustomAttribute<BrowsableAttribute>();
			if (attribute == null) return true;
			return attribute.Browsable;
		}
	}
}
