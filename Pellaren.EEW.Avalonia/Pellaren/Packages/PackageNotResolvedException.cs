namespace Pellaren.Packages;

public enum PackageNotResolvedReason {
	/// <summary>The repository has no such package.</summary>
	NotFound,
	/// <summary>The repository has the package but not this version.</summary>
	NoVersion,
	/// <summary>A downloaded file does not match the version's hash.</summary>
	Invalid,
}

public sealed class PackageNotResolvedException(PackageNotResolvedReason reason, string package, string? version, Exception? inner = null)
	: Exception($"{package} {version}: {reason}", inner) {
	public PackageNotResolvedReason Reason { get; } = reason;
	public string Package { get; } = package;
	public string? Version { get; } = version;
}
