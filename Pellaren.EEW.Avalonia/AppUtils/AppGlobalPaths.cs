namespace AppUtils {
	/// <summary>Where extensions and packages are kept.</summary>
	internal sealed class AppGlobalPaths(App.Serialization.ILocalizationInfo services) {
		static AppGlobalPaths? s_instance;
		public static AppGlobalPaths Instance => s_instance ??= new(App.Serialization.MainApplication.Instance.Services);

		public string ExtensionsPath { get; } = Path.Combine(services.DataPath, "Extensions");
		/// <summary>Staged updates, applied at the next start; kept beside the extensions, not in the OS temp folder.</summary>
		public string ExtensionsTempPath { get; } = Path.Combine(services.DataPath, "ExtensionsStaged");
		public string PackageRoot { get; } = Path.Combine(services.CachePath, "Packages");
		public string TempDirectory { get; } = services.TempPath;
	}
}
