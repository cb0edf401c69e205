/*
 * Runs the LocalFeed extension inside the app's report host. LocalFeedSource writes feed lines to
 * a temp file, builds the extension's worker and generators through MEF and registers the
 * generators with the host; Dispose undoes all of this. The test adds the worker and waits until
 * the reports page shows grouped cards with formatted values. It then looks for the final report
 * in the recorded speech.
 */
using System.ComponentModel;
using System.ComponentModel.Composition.Hosting;
using System.Globalization;
using App.Serialization;
using Avalonia.Headless.XUnit;
using Avalonia.Threading;
using Generators;
using PackageBrowser;
using Pellaren.EEW.ComponentModel;
using Pellaren.EEW.Report;
using Pellaren.EEW.TTS;
using Xunit;

namespace Pellaren.EEW.Tests.Flows;

public sealed class RecordingVoice : Framework.AudioOutput {
	public readonly List<string> Spoken = [];
	/// <summary>
	/// Locked because speech may arrive on another thread while the test reads the list under the
	/// same lock.
	/// </summary>
	public override void Speak(string text, CultureInfo culture) { lock (Spoken) Spoken.Add(text); }
}

/// <summary>The LocalFeed extension's source (on a temporary feed file) and generators, in the app's report host.</summary>
sealed class LocalFeedSource : IDisposable {
	readonly IGenerator<ReportModel> _reports;
	readonly IGenerator<TTSEntry> _speech;
	public readonly string FeedPath = Path.GetTempFileName();
	public readonly ISourceWorker Worker;
	/// <summary>
	/// The shared report host of MainApplication, so anything added to it has to be removed again,
	/// as Dispose does.
	/// </summary>
	static ReportCore.ReportGenerator Host => MainApplication.Instance.ReportHost;

	public LocalFeedSource(params string[] lines) {
		File.WriteAllLines(FeedPath, lines);
		// The catalog holds only the LocalFeed assembly; GetExportedValue requires exactly one
		// export of each requested builder type.
		using var container = new CompositionContainer(new System.ComponentModel.Composition.Hosting.AssemblyCatalog(typeof(LocalFeed.LocalFeedMessage).Assembly));
		T Build<T>(Action<IBuilder>? set = null) {
			var builder = container.GetExportedValue<IBuilder<T>>();
			set?.Invoke(builder);
			var culture = CultureInfo.InvariantCulture;
			return (T)builder.Build(ref culture);
		}
		// FeedPath is set through TypeDescriptor before Build, pointing the worker at the temp
		// file.
		Worker = Build<ISourceWorker>(b => TypeDescriptor.GetProperties(b)["FeedPath"]!.SetValue(b, FeedPath));
		Host.GetRegistry().Register(_reports = Build<IGenerator<ReportModel>>());
		Host.GetSpeechRegistry().Add(_speech = Build<IGenerator<TTSEntry>>());
	}

	public void Dispose() {
		Host.Remove(Worker);
		Host.GetRegistry().Unregister(_reports);
		Host.GetSpeechRegistry().Remove(_speech);
		File.Delete(FeedPath);
	}

	/// <summary>Runs the UI thread's jobs until <paramref name="done"/> holds.</summary>
	public static async Task Until(Func<bool> done) {
		// At most 200 rounds of 25 ms, about five seconds, running UI jobs each round so view
		// models fed through the dispatcher can update.
		for (int i = 0; i < 200 && !done(); i++) {
			await Task.Delay(25);
			Dispatcher.UIThread.RunJobs();
		}
		// Fails the test if the condition still does not hold after the last round.
		Assert.True(done());
	}
}

public class ReportsFlowTests {
	const string Noto1 = """{"eventId":"noto","serial":1,"time":"2024-01-01T16:10:09+09:00","latitude":37.6,"longitude":137.2,"depth":10,"magnitude":7.1,"intensity":"6+","place":"Noto"}""";
	const string Noto2 = """{"eventId":"noto","serial":2,"final":true,"time":"2024-01-01T16:10:09+09:00","latitude":37.5,"longitude":137.3,"depth":10,"magnitude":7.4,"intensity":"7","place":"Noto"}""";
	const string Ibaraki = """{"eventId":"ibaraki","serial":1,"time":"2024-01-02T09:30:12+09:00","depth":50,"magnitude":4.8,"intensity":"4","place":"Ibaraki"}""";

	[AvaloniaFact]
	public async Task FeedLinesBecomeGroupsCardsWithFormattedPropertiesAndSpeech() {
		using var feed = new LocalFeedSource(Noto1, Noto2, Ibaraki);
		using var vm = new MainViewModel();
		vm.Select("Reports");
		var page = (ReportPageViewModel)vm.CurrentPage;

		MainApplication.Instance.ReportHost.Add(feed.Worker);
		// Three lines give two events, noto twice and ibaraki once, and three reports in the list.
		await LocalFeedSource.Until(() => page.ReportGroups.Count == 2 && page.ReportList.Reports.Count == 3);

		// The latest group first; one card per event, its revisions latest first.
		Assert.Equal("Ibaraki", page.ReportGroups[0].Suffix);
		// Both noto revisions share one card.
		var card = Assert.Single(page.ReportGroups[1].Reports);
		Assert.Equal(["#2 (final)", "#1"], card.Items.Select(i => i.Caption));
		string[] properties = [card.TaggedProperty!.Text, .. card.Entries.Select(e => e.Text)];
		// The tagged property and the entries together must show the intensity, magnitude and
		// depth of revision 2.
		Assert.Contains("7", properties);
		Assert.Contains("7.4", properties);
		Assert.Contains("10 km", properties);
		lock (TestEnvironment.Voice.Spoken)
			Assert.Contains("Earthquake early warning, final report: Noto, magnitude 7.4, depth 10 kilometres, maximum intensity 7.", TestEnvironment.Voice.Spoken);
	}
}
