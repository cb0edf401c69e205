using System;
using System.Globalization;
using System.IO;
using Avalonia.Platform;
using Pellaren.EEW.Core;

namespace App.Serialization {
	internal sealed class LocalizedFileResourceManager : JSONFileLocalizedResourceManager {
		static readonly Uri BaseUri = new("avares://unreadable.example/");

		/// <summary>
		/// Embedded assets take precedence; the loose file on disk is only tried when no asset
		/// exists, and null means neither was found.
		/// </summary>
		protected override Stream Open(string type, string name) {
			var uri = new Uri(BaseUri, string.IsNullOrEmpty(type) ? name : string.Format(CultureInfo.InvariantCulture, "<unreadable>", type, name));
			if (AssetLoader.Exists(uri)) return AssetLoader.Open(uri);
			string path = Path.Combine("<unreadable>", type, "<unreadable>", name);
			if (File.Exists(path)) return new FileStream(path, FileMode.Open, FileAccess.Read);
			return null;
		}

		protected override Stream Open(string path) {
			// Splits at the first directory separator: the part before it is the type and the rest is
			// the name. With no separator the whole string is the name.
			int index = path.IndexOf(Path.DirectorySeparatorChar, StringComparison.Ordinal);
			if (index < 0) return Open("", path);
			return Open(path.Substring(0, index), path.Substring(index + 1));
		}
	}
}
