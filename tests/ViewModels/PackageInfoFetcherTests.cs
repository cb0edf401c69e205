/*
 * TestRepository serves byte arrays from its Files dictionary over HTTP on a free loopback port.
 * It counts requests per path in Hits and hands out temporary file paths as the local repository.
 * The tests build a PackageInfoFetcher over it and walk from the package list to platform info,
 * version info and a zip download checked against its SHA-256. They also check the error for each
 * missing piece, and that fetched documents are cached until ClearCache.
 */
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using Pellaren.Packages;
using Xunit;

namespace Pellaren.EEW.Tests.ViewModels;

/// <summary>A package repository served from memory on 127.0.0.1; each request is counted.</summary>
sealed class TestRepository : IDisposable, ILocalPackageRepository {
	readonly HttpListener m_listener = new();
	public readonly Dictionary<string, byte[]> Files = [];
	public readonly Dictionary<string, int> Hits = [];
	public readonly string TempDir = Directory.CreateTempSubdirectory().FullName;
	public Uri ListUri { get; }
	public static readonly byte[] Zip = Encoding.UTF8.GetBytes("zip bytes");

	public TestRepository() {
		// Port 0 makes the OS pick a free port. The probe is stopped so the HttpListener can then
		// bind that port.
		var probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		m_listener.Prefixes.Add($"http://127.0.0.1:{port}/");
		m_listener.Start();
		ListUri = new($"http://127.0.0.1:{port}/repo/PackageList.json");
		// The seeded paths follow the layout the fetcher asks for: the list, then
		// repo/id/name/PackageInfo.json, then a version folder holding VersionInfo.json and the
		// files.
		Add("repo/PackageList.json", """[{"id":"ext_Feed","platforms":{"linux-x64":{"name":"ext_Feed","latestVersion":{"version":"1.1.0"}}}}]""");
		Add("repo/ext_Feed/ext_Feed/PackageInfo.json", """{"name":"ext_Feed","latestVersion":{"version":"1.1.0"},"versions":["1.1.0","1.0.0"]}""");
		// The triple-dollar raw string keeps the JSON braces literal, and the triple braces
		// interpolate the hex SHA-256 of Zip.
		Add("repo/ext_Feed/ext_Feed/1.1.0/VersionInfo.json", $$$"""
			{"version":"1.1.0","dependencies":[{"id":"Pellaren.EEW","version":"1.0"}],
			 "metadata":{"Description":{"":"A feed","ja":"フィード"}},
			 "files":[{"name":"ext_Feed.zip","sha256":"{{{Convert.ToHexString(SHA256.HashData(Zip))}}}"}]}
			""");
		Files["repo/ext_Feed/ext_Feed/1.1.0/ext_Feed.zip"] = Zip;
		// The serve loop runs unawaited until the listener is closed.
		_ = Serve();
	}

	public void Add(string path, string json) => Files[path] = Encoding.UTF8.GetBytes(json);

	async Task Serve() {
		while (m_listener.IsListening) {
			HttpListenerContext c;
			// Once the listener is closed, GetContextAsync throws, which ends the loop.
			try { c = await m_listener.GetContextAsync(); } catch { return; }
			string path = c.Request.Url!.AbsolutePath.TrimStart('/');
			// A path starts at 0 through GetValueOrDefault. Tests compare these counts to see
			// whether a document was fetched again.
			lock (Hits) Hits[path] = Hits.GetValueOrDefault(path) + 1;
			// Unknown paths answer 404. Tests remove entries to make a document disappear.
			if (Files.TryGetValue(path, out var data)) await c.Response.OutputStream.WriteAsync(data);
			else c.Response.StatusCode = 404;
			c.Response.Close();
		}
	}

	public string GetTempFilePath(string name) => Path.Combine(TempDir, name);

	/// <summary>
	/// Closing the listener stops Serve before the downloaded files are deleted.
	/// </summary>
	public void Dispose() {
		m_listener.Close();
		Directory.Delete(TempDir, true);
	}
}

/// <summary>
/// xUnit makes a new instance per test, so each test gets its own server, port and cache.
/// </summary>
public sealed class PackageInfoFetcherTests : IDisposable {
	readonly TestRepository m_repo = new();
	readonly PackageInfoFetcher m_fetcher;

	public PackageInfoFetcherTests() => m_fetcher = new(m_repo.ListUri, m_repo);

	public void Dispose() {
		m_fetcher.Dispose();
		m_repo.Dispose();
	}

	[Fact]
	public async Task FetchesListVersionsAndDownloads() {
		var package = Assert.Single(await m_fetcher.FetchPackageInfoCollectionAsync(default));
		Assert.Equal("1.1.0", package.Platforms["linux-x64"].LatestVersion.Version);
		var platform = await m_fetcher.FetchPlatformPackageInfoAsync(package.Id, "ext_Feed", default);
		Assert.Equal(["1.1.0", "1.0.0"], platform.Versions);
		var version = await m_fetcher.FetchVersionInfoAsync(package.Id, "ext_Feed", "1.1.0", default);
		Assert.Equal(new DependencyInfo("Pellaren.EEW", "1.0"), Assert.Single(version.Dependencies));
		Assert.True(version.Metadata["Description"].TryGetValue("ja", out var ja));
		Assert.Equal(("フィード", "ja"), (ja.Value, ja.Culture));

		// Without a context, progress is set on the downloading thread.
		SynchronizationContext.SetSynchronizationContext(null);
		var download = m_fetcher.CreatePackageDownloadTask(package.Id, version);
		await download.StartAsync(default);
		var file = Assert.Single(download.Tasks);
		Assert.Equal(TestRepository.Zip, File.ReadAllBytes(file.DownloadFilePath));
		// "zip bytes" is 9 UTF-8 bytes, so the whole file is 9 received bytes and a fraction of
		// 1.0.
		Assert.Equal((9, 1.0), (file.TaskProgress.ReceivedBytes, file.TaskProgress.Fraction));
		file.DeleteDownloadedFile();
		Assert.False(File.Exists(file.DownloadFilePath));
	}

	/// <summary>
	/// An unknown package gives NotFound. An unlisted version or a removed zip gives NoVersion. A
	/// zip whose bytes no longer match the listed hash gives Invalid.
	/// </summary>
	[Theory]
	[InlineData("platform", PackageNotResolvedReason.NotFound)]
	[InlineData("version", PackageNotResolvedReason.NoVersion)]
	[InlineData("zip", PackageNotResolvedReason.NoVersion)]
	[InlineData("hash", PackageNotResolvedReason.Invalid)]
	public async Task NotResolvedReasons(string missing, PackageNotResolvedReason reason) {
		Task task;
		PackageDownloadTask? download = null;
		if (missing == "platform") task = m_fetcher.FetchPlatformPackageInfoAsync("ext_Other", "ext_Other", default);
		else if (missing == "version") task = m_fetcher.FetchVersionInfoAsync("ext_Feed", "ext_Feed", "9.0", default);
		else {
			// Version info is fetched before the zip is changed, so only the download sees the
			// change.
			var version = await m_fetcher.FetchVersionInfoAsync("ext_Feed", "ext_Feed", "1.1.0", default);
			if (missing == "zip") m_repo.Files.Remove("repo/ext_Feed/ext_Feed/1.1.0/ext_Feed.zip");
			else m_repo.Files["repo/ext_Feed/ext_Feed/1.1.0/ext_Feed.zip"] = [1, 2, 3];
			download = m_fetcher.CreatePackageDownloadTask("ext_Feed", version);
			task = download.StartAsync(default);
		}
		// The task is started before this line, and ThrowsAsync awaits it.
		var e = await Assert.ThrowsAsync<PackageNotResolvedException>(() => task);
		Assert.Equal(reason, e.Reason);
		// A file that does not match its hash is not left behind.
		if (missing == "hash") Assert.False(File.Exists(download!.Tasks.First().DownloadFilePath));
	}

	[Fact]
	public async Task CacheKeepsDocumentsUntilCleared() {
		// The first fetch fills the cache. The list is then replaced with an empty one.
		await m_fetcher.FetchPackageInfoCollectionAsync(default);
		m_repo.Add("repo/PackageList.json", "[]");
		Assert.Single(await m_fetcher.FetchPackageInfoCollectionAsync(default));
		// The second fetch still returns one package, and the server saw only one request.
		Assert.Equal(1, m_repo.Hits["repo/PackageList.json"]);
		m_fetcher.ClearCache();
		// After ClearCache, the new empty list is downloaded.
		Assert.Empty(await m_fetcher.FetchPackageInfoCollectionAsync(default));
	}
}
