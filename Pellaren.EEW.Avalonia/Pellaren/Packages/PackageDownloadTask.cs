/*
 * Downloads the files of one package version in order, writing each to its path while hashing it
 * with SHA-256. A wrong hash deletes the file and throws InvalidDataException, which StartAsync
 * turns into a PackageNotResolvedException with reason Invalid; an HTTP 404 becomes reason
 * NoVersion. Each file reports progress to its own DownloadProgress on the synchronization context
 * captured when its DownloadTask was created. Calling StartAsync again downloads every file anew,
 * because File.Create truncates.
 */
using System.Net;
using System.Security.Cryptography;
using CommunityToolkit.Mvvm.ComponentModel;

namespace Pellaren.Packages;

/// <summary>Downloads the files of one package version; it can be started again after a failure.</summary>
public sealed class PackageDownloadTask {
	readonly PackageInfoFetcher m_fetcher;
	readonly string m_name;
	readonly VersionInfo m_version;

	internal PackageDownloadTask(PackageInfoFetcher fetcher, string name, VersionInfo version, DownloadTask[] tasks) {
		m_fetcher = fetcher;
		m_name = name;
		m_version = version;
		Tasks = tasks;
	}

	public IReadOnlyCollection<DownloadTask> Tasks { get; }

	public async Task StartAsync(CancellationToken ct) {
		// Files go one at a time; the first failure stops the rest, and files already finished
		// stay on disk.
		foreach (var task in Tasks) {
			try {
				await task.DownloadAsync(m_fetcher, ct).ConfigureAwait(false);
			}
			catch (HttpRequestException e) when (e.StatusCode == HttpStatusCode.NotFound) {
				// Only a 404 is mapped here; any other exception propagates unchanged.
				throw new PackageNotResolvedException(PackageNotResolvedReason.NoVersion, m_name, m_version.Version, e);
			}
			catch (InvalidDataException e) {
				throw new PackageNotResolvedException(PackageNotResolvedReason.Invalid, m_name, m_version.Version, e);
			}
		}
	}
}

/// <summary>One file of a package download. Progress is reported on the context that created it.</summary>
public sealed class DownloadTask {
	readonly PackageFileInfo m_file;
	/// <summary>
	/// This is null when the task is created off a UI thread, and then Report sets progress
	/// directly on the downloading thread.
	/// </summary>
	readonly SynchronizationContext? m_context = SynchronizationContext.Current;

	internal DownloadTask(PackageFileInfo file, string path) {
		m_file = file;
		DownloadFilePath = path;
	}

	public string TaskFileName => m_file.Name;
	public string DownloadFilePath { get; }
	public DownloadProgress TaskProgress { get; } = new();

	internal async Task DownloadAsync(PackageInfoFetcher fetcher, CancellationToken ct) {
		// Resets to zero with an unknown size, so a restarted download first shows as
		// indeterminate.
		Report(0, null);
		using var response = await fetcher.SendAsync(m_file.Source, ct).ConfigureAwait(false);
		long? total = response.Content.Headers.ContentLength;
		long received = 0;
		using var hash = IncrementalHash.CreateHash(HashAlgorithmName.SHA256);
		Directory.CreateDirectory(Path.GetDirectoryName(DownloadFilePath)!);
		await using (var input = await response.Content.ReadAsStreamAsync(ct).ConfigureAwait(false))
		await using (var output = File.Create(DownloadFilePath)) {
			var buffer = new byte[81920];
			int n;
			while ((n = await input.ReadAsync(buffer, ct).ConfigureAwait(false)) > 0) {
				await output.WriteAsync(buffer.AsMemory(0, n), ct).ConfigureAwait(false);
				hash.AppendData(buffer, 0, n);
				Report(received += n, total);
			}
		}
		// The hash is checked only when the file lists one, and the hex digest is compared
		// ignoring case.
		if (m_file.Sha256 != null && !Convert.ToHexString(hash.GetHashAndReset()).Equals(m_file.Sha256, StringComparison.OrdinalIgnoreCase)) {
			DeleteDownloadedFile();
			throw new InvalidDataException(m_file.Name);
		}
		// Setting the total to the bytes received makes Fraction 1 even when the response had no
		// Content-Length.
		Report(received, received);
	}

	void Report(long received, long? total) {
		if (m_context == null) TaskProgress.Set(received, total);
		else m_context.Post(_ => TaskProgress.Set(received, total), null);
	}

	public void DeleteDownloadedFile() {
		if (File.Exists(DownloadFilePath)) File.Delete(DownloadFilePath);
	}
}

public sealed partial class DownloadProgress : ObservableObject {
	[ObservableProperty] long m_receivedBytes;
	[ObservableProperty] long m_totalBytes;
	/// <summary>True while the size of the file is not known.</summary>
	[ObservableProperty] bool m_isIndeterminate = true;
	[ObservableProperty] double m_fraction;

	internal void Set(long received, long? total) {
		ReceivedBytes = received;
		TotalBytes = total ?? 0;
		// With a null total, TotalBytes is 0, IsIndeterminate is true and Fraction is 0; with 50
		// of 200 bytes, Fraction is 0.25.
		IsIndeterminate = total is not > 0;
		Fraction = total is > 0 ? (double)received / total.Value : 0;
	}
}
