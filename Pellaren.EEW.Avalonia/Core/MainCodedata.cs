using System.Runtime.InteropServices;

namespace Core;

/// <summary>What the package repository knows this app by.</summary>
static class MainCodedata {
	public static string AppPackageName => "Pellaren.EEW";

	public static class Runtime {
		/// <summary>The key of this machine's entry in a package's platforms, e.g. "linux-x64".</summary>
		public static string Platform => RuntimeInformation.RuntimeIdentifier;
	}
}
