/*
 * Checks the report pipeline in two parts. ReportGrouper sorts incoming reports into event groups
 * and, within each group, into revision trackers. ReportGenerator runs a source worker whose
 * delivered messages pass through registered generators, becoming ReportGenerated events and
 * spoken text. The nested Worker, Generator and Voice types deliver fixed messages, map each
 * string through a given function and record what is spoken. This lets the second test await the
 * second spoken line before it asserts.
 */
using System.Globalization;
using Framework;
using Generators;
using Pellaren.EEW.Report;
using ReportCore;
using Xunit;

namespace Pellaren.EEW.Tests.App;

public class ReportEngineTests {
	/// <summary>
	/// Only Serial and IsCancellation vary in these tests; IsFinalRevision keeps its false default.
	/// </summary>
	sealed record Revision(int? Serial, bool IsFinalRevision = false, bool IsCancellation = false) : IReportRevisionKey;

	/// <summary>
	/// Every report shares source "S"; here eventId decides the group, id separates trackers within
	/// it, and serial orders the revisions of a tracker.
	/// </summary>
	static ReportModel Report(string id, string? eventId, int serial, bool cancel = false) =>
		new() { Source = "S", Id = id, EventId = eventId, RevisionKey = new Revision(serial, IsCancellation: cancel) };

	[Fact]
	public void Reports_group_into_events_and_revisions_in_serial_order() {
		var grouper = new ReportGrouper();
		List<ReportTrackerCollection> added = [];
		grouper.GroupAdded += (_, g) => added.Add(g);
		var second = Report("a", "quake1", 2);
		var first = Report("a", "quake1", 1);
		var other = Report("b", "quake2", 1);
		var sameEvent = Report("c", "quake1", 1, cancel: true);

		// second arrives before first, so the order check below shows that a tracker sorts by
		// serial rather than by arrival.
		foreach (var r in new[] { second, first, other, sameEvent }) grouper.OnReport(r);

		// Only quake1 and quake2 open groups; the later quake1 report for "c" joins the existing
		// group and raises no GroupAdded.
		Assert.Equal(2, added.Count);
		var trackers = added[0].ToList();
		Assert.Same(added[0], grouper.GetGroup(first));
		Assert.Equal(2, trackers.Count);
		Assert.Equal([first, second], trackers[0]);
		// GetReport gives the highest serial, 2, even though serial 1 was added after it.
		Assert.Same(second, trackers[0].GetReport());
		Assert.False(trackers[0].IsHidden());
		// The tracker for "c" holds only a cancellation, and the test expects it hidden.
		Assert.True(trackers[1].IsHidden());
		Assert.Same(added[1], grouper.GetGroup(other));
	}

	sealed class Worker(params object[] messages) : ISourceWorker {
		public async Task RunAsync(ISourceWorkerContext context, CancellationToken cancellationToken) {
			context.SetConnected(true);
			foreach (var m in messages) context.Deliver(m);
			// Waiting until cancellation keeps the worker running after delivery, so its running
			// state can be checked before it is stopped.
			await Task.Delay(Timeout.Infinite, cancellationToken);
		}
	}

	sealed class Generator<T>(Func<string, T> make) : IGenerator<T> {
		public Type SourceType => typeof(string);
		public T? Generate(object source, object? context, ref CultureInfo culture) => make((string)source);
	}

	sealed class Voice : AudioOutput {
		public readonly List<string> Spoken = [];
		public readonly TaskCompletionSource Two = new();
		public override void Speak(string text, CultureInfo culture) {
			Spoken.Add(text);
			// Completing on the second line lets the test await both results; "bad" yields no
			// speech, so two lines means M1 and M2 are both done.
			if (Spoken.Count == 2) Two.SetResult();
		}
	}

	[Fact]
	public async Task Worker_messages_become_reports_and_speech_and_a_bad_message_an_error_of_its_source() {
		var voice = new Voice();
		var engine = new ReportGenerator(voice);
		// The generator throws on "bad"; the test expects that exception on the worker's status
		// while M2 still gets through.
		engine.GetRegistry().Register(new Generator<ReportModel>(m => m == "bad" ? throw new FormatException("bad line") : new ReportModel { Title = m }));
		engine.GetSpeechRegistry().Add(new Generator<TTS.TTSEntry>(m => new(m + " spoken", CultureInfo.InvariantCulture)));
		List<string?> titles = [];
		engine.ReportGenerated += (_, r) => titles.Add(r.Title);
		using var cts = new CancellationTokenSource();
		// Run is not awaited; it keeps processing until cts is cancelled at the end.
		_ = engine.Run(cts.Token);
		var worker = new Worker("M1", "bad", "M2");

		engine.Add(worker);
		await voice.Two.Task.WaitAsync(TimeSpan.FromSeconds(10));

		Assert.Equal(["M1", "M2"], titles);
		Assert.Equal(["M1 spoken", "M2 spoken"], voice.Spoken);
		var status = engine.GetWorkers().Single(p => p.Key == worker).Value;
		Assert.True(status.IsConnected());
		Assert.Equal("bad line", Assert.Single(status.GetErrors()).Message);

		engine.Stop(worker, false);
		// Polls at most 100 times 20 ms, about two seconds, for the worker to stop.
		for (int i = 0; i < 100 && status.IsRunning(); i++) await Task.Delay(20);
		Assert.False(status.IsRunning());
		Assert.Null(status.GetTerminationException());
		engine.Remove(worker);
		Assert.Empty(engine.GetWorkers());
		cts.Cancel();
	}
}
