using System.Globalization;
using System.Text;

namespace Pellaren.EEW;

/// <summary>The cultures the program formats and localizes with.</summary>
public static class SharedCultures {
	public static CultureInfo CurrentCulture => CultureInfo.CurrentCulture;
	public static CultureInfo CurrentUICulture => CultureInfo.CurrentUICulture;

	/// <summary>The culture of this name; the invariant culture for an unknown name.</summary>
	public static CultureInfo Get(string name) {
		try {
			return CultureInfo.GetCultureInfo(name);
		}
		catch (CultureNotFoundException) {
			return CultureInfo.InvariantCulture;
		}
	}
}

public static class SharedSettings {
	/// <summary>The encoding of the files the program writes: UTF-8 without a byte order mark.</summary>
	public static Encoding Encoding { get; } = new UTF8Encoding(false);
}
