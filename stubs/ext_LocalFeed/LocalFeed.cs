// Stands for the maker's source extension and its EEW server, which can't be had: instead of a server connection
// the source worker follows a local file of EEW messages, one JSON object a line, e.g.
// {"eventId":"20240101161010","serial":1,"final":false,"cancel":false,"time":"2024-01-01T16:10:09+09:00",
//  "latitude":37.5,"longitude":137.2,"depth":10,"magnitude":7.4,"intensity":"7","place":"Noto Peninsula"}
// (depth in km, intensity on the JMA scale: "0"…"4", "5-", "5+", "6-", "6+", "7"). The generators in
// Generators.cs turn these messages into reports, map features and spoken text.
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Globalization;
using System.Text;
using System.Text.Json;
using Pellaren.EEW;
using Pellaren.EEW.ComponentModel;

namespace LocalFeed;

/// <summary>One EEW message: a revision (<see cref="Serial"/>) of the warning for one event.</summary>
public sealed class LocalFeedMessage {
	public string EventId { get; init; } = "";
	public int? Serial { get; init; }
	public bool Final { get; init; }
	public bool Cancel { get; init; }
	public DateTimeOffset? Time { get; init; }
	public double? Latitude { get; init; }
	public double? Longitude { get; init; }
	/// <summary>Hypocentre depth in km.</summary>
	public double? Depth { get; init; }
	public double? Magnitude { get; init; }
	/// <summary>The maximum JMA intensity, e.g. "5-".</summary>
	public string? Intensity { get; init; }
	public string? Place { get; init; }

	static readonly JsonSerializerOptions s_options = new(JsonSerializerDefaults.Web);

	/// <exception cref="FormatException">The line is not a message.</exception>
	public static LocalFeedMessage Parse(string line) {
		LocalFeedMessage? message;
		try {
			message = JsonSerializer.Deserialize<LocalFeedMessage>(line, s_options);
		}
		catch (JsonException ex) {
			throw new FormatException(ex.Message, ex);
		}
		if (string.IsNullOrEmpty(message?.EventId)) throw new FormatException("The message has no eventId.");
		return message;
	}
}

abstract class Builder(string name) : IBuilder {
	public string GetName(ref CultureInfo culture) {
		culture = Feed.English;
		return name;
	}

	public abstract object Build(ref CultureInfo culture);
}

[Export(typeof(IBuilder<ISourceWorker>))]
sealed class LocalFeedSourceBuilder() : Builder("LocalFeed"), IBuilder<ISourceWorker> {
	[DisplayName("Feed file"), Description("The file of EEW messages, one JSON object a line; lines appended to it are read as they come.")]
	public string FeedPath { get; set; } = "";

	public override object Build(ref CultureInfo culture) {
		if (string.IsNullOrWhiteSpace(FeedPath)) throw new BuildException("The feed file is not set.");
		return new LocalFeedWorker(Path.GetFullPath(FeedPath));
	}
}

/// <summary>
/// Reads the file from its start and then follows it: each poll delivers the lines completed (ended by a newline)
/// since the last one. A missing file leaves the worker not connected until it appears.
/// </summary>
sealed class LocalFeedWorker(string path) : ISourceWorker, INamedComponent {
	static readonly TimeSpan PollInterval = TimeSpan.FromMilliseconds(500);

	public string GetName(ref CultureInfo culture) {
		culture = Feed.English;
		return $"LocalFeed ({Path.GetFileName(path)})";
	}

	public async Task RunAsync(ISourceWorkerContext context, CancellationToken cancellationToken) {
		long position = 0;
		int lineNumber = 0;
		bool? connected = null;
		while (true) {
			cancellationToken.ThrowIfCancellationRequested();
			byte[] data;
			try {
				using var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete);
				// A file cut shorter was replaced: read it again from its start.
				if (stream.Length < position) position = lineNumber = 0;
				stream.Position = position;
				data = new byte[stream.Length - position];
				await stream.ReadExactlyAsync(data, cancellationToken).ConfigureAwait(false);
				if (connected != true) context.SetConnected(true);
				connected = true;
			}
			catch (IOException ex) {
				if (connected != false) context.SetConnected(false, ex);
				connected = false;
				data = [];
			}
			int end = Array.LastIndexOf(data, (byte)'\n') + 1;
			position += end;
			string[] lines = end == 0 ? [] : Encoding.UTF8.GetString(data, 0, end - 1).Split('\n');
			foreach (var line in lines) {
				lineNumber++;
				if (string.IsNullOrWhiteSpace(line)) continue;
				try {
					context.Deliver(LocalFeedMessage.Parse(line));
				}
				catch (FormatException ex) {
					context.ReportError(new FormatException($"{Path.GetFileName(path)}, line {lineNumber}: {ex.Message}", ex));
				}
			}
			await Task.Delay(PollInterval, cancellationToken).ConfigureAwait(false);
		}
	}
}
