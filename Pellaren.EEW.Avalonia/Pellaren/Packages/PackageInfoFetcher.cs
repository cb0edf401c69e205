/*
 * Fetches a package list, per-package platform info and per-version info as JSON documents
 * addressed relative to packageListUri, and builds download tasks whose files go to paths the
 * local repository chooses. Each JSON response's raw bytes are cached by URI under a lock until
 * ClearCache, so repeat requests skip HTTP. A 404 for a package or version becomes a
 * PackageNotResolvedException; other failures propagate.
 */
using System.Net;
using System.Text.Json;

namespace Pellaren.Packages;

/// <summary>
/// Reads a package repository over HTTP. Fetched documents are kept until <see cref="ClearCache"/>.
/// </summary>
public sealed class PackageInfoFetcher(Uri packageListUri, ILocalPackageRepository repository) : IDisposable {
	readonly HttpClient m_client = new();
	/// <summary>
	/// Holds bytes rather than parsed documents, so every GetJsonAsync call parses its own copy.
	/// </summary>
	readonly Dictionary<Uri, byte[]> m_cache = [];

	/// <summary>
	/// TryParseAdd skips a value it cannot parse instead of throwing.
	/// </summary>
	public string? UserAgent { get; set; }

	public void ClearCache() {
		lock (m_cache) m_cache.Clear();
	}

	public async Task<PackageInfoCollection> FetchPackageInfoCollectionAsync(CancellationToken ct) =>
		PackageJson.ReadList(await GetJsonAsync(packageListUri, ct).ConfigureAwait(false), packageListUri);

	public async Task<PlatformPackageInfo> FetchPlatformPackageInfoAsync(string id, string name, CancellationToken ct) {
		// Resolved against the list URI, so the path replaces its last segment:
		// ".../repo/list.json" becomes ".../repo/a/b/PackageInfo.json" for id "a" and name "b".
		var uri = new Uri(packageListUri, $"{Esc(id)}/{Esc(name)}/PackageInfo.json");
		try {
			return PackageJson.ReadPlatform(await GetJsonAsync(uri, ct).ConfigureAwait(false), uri);
		}
		catch (HttpRequestException e) when (e.StatusCode == HttpStatusCode.NotFound) {
			throw new PackageNotResolvedException(PackageNotResolvedReason.NotFound, id, null, e);
		}
	}

	public async Task<VersionInfo> FetchVersionInfoAsync(string id, string name, string version, CancellationToken ct) {
		var uri = new Uri(packageListUri, $"{Esc(id)}/{Esc(name)}/{Esc(version)}/VersionInfo.json");
		try {
			return PackageJson.ReadVersion(await GetJsonAsync(uri, ct).ConfigureAwait(false), uri);
		}
		catch (HttpRequestException e) when (e.StatusCode == HttpStatusCode.NotFound) {
			throw new PackageNotResolvedException(PackageNotResolvedReason.NoVersion, id, version, e);
		}
	}

	public PackageDownloadTask CreatePackageDownloadTask(string name, VersionInfo version) =>
		new(this, name, version, version.Files.Select(f => new DownloadTask(f, repository.GetTempFilePath($"{name}-{version.Version}-{f.Name}"))).ToArray());

	internal async Task<HttpResponseMessage> SendAsync(Uri uri, CancellationToken ct) {
		using var request = new HttpRequestMessage(HttpMethod.Get, uri);
		if (UserAgent != null) request.Headers.UserAgent.TryParseAdd(UserAgent);
		// Returns once headers arrive, so the body is still unread and the caller must dispose the
		// response.
		var response = await m_client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, ct).ConfigureAwait(false);
		try {
			return response.EnsureSuccessStatusCode();
		}
		catch {
			response.Dispose();
			throw;
		}
	}

	async Task<JsonElement> GetJsonAsync(Uri uri, CancellationToken ct) {
		byte[]? data;
		// The lock is not held across the fetch, so two concurrent calls for one URI may both
		// download it.
		lock (m_cache) m_cache.TryGetValue(uri, out data);
		if (data == null) {
			using var response = await SendAsync(uri, ct).ConfigureAwait(false);
			data = await response.Content.ReadAsByteArrayAsync(ct).ConfigureAwait(false);
			// Only documents that arrived whole are kept, so a failed fetch is tried again.
			lock (m_cache) m_cache[uri] = data;
		}
		return JsonDocument.Parse(data).RootElement;
	}

	/// <summary>
	/// Escaping turns "/" into "%2F", so a segment cannot add path levels.
	/// </summary>
	static string Esc(string segment) => Uri.EscapeDataString(segment);

	public void Dispose() => m_client.Dispose();
}
