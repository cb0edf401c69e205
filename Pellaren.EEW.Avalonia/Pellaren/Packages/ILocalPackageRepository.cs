namespace Pellaren.Packages;

/// <summary>Where the fetcher keeps files on this machine.</summary>
public interface ILocalPackageRepository {
	string GetTempFilePath(string name);
}
