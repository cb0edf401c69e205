/*
 * Package repository whose root and temp-file paths are read from the global application paths on
 * each call; the shared Instance is created on first access.
 */
using App.Serialization;
using Pellaren.Packages;
using System.IO;

namespace Components;

internal sealed class LocalPackageRepository : ILocalPackageRepository {
	static LocalPackageRepository instance;
	public static LocalPackageRepository Instance => instance ??= new();

	public string RootPath => AppUtils.AppGlobalPaths.Instance.PackageRoot;

	public string GetTempFilePath(string name) {
		return Path.Combine(AppUtils.AppGlobalPaths.Instance.TempDirectory, name);
	}
}
