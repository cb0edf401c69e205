/*
 * Resolves localized strings from the root message set of a LocalizedResource, both as an Avalonia
 * XAML markup extension and as static helpers. A missing key returns the key itself, and a null
 * key returns an empty string.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Runtime.CompilerServices;
using Avalonia.Markup.Xaml;
using Pellaren.EEW;

namespace App.Serialization {
	public class LocalizeExtension : MarkupExtension {
		public string Key { get; set; }

		public LocalizeExtension() { }
		public LocalizeExtension(string key) {
			Key = key;
		}

		public override object ProvideValue(IServiceProvider serviceProvider) => Localize(Key);

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string Localize(string key) {
			if (key == null) return "";
			using var resource = new LocalizedResource("", SharedCultures.CurrentUICulture);
			return resource.RootMessageStringSet.GetString(key) ?? key;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string LocalizeWithCulture(string key, [NotNull] ref CultureInfo culture) {
			if (key == null) {
				// A null key still leaves culture non-null, keeping the NotNull promise made to
				// callers.
				culture ??= CultureInfo.InvariantCulture;
				return "";
			}
			using var resource = new LocalizedResource("", ref culture);
			return resource.RootMessageStringSet.GetString(key) ?? key;
		}
	}
}
