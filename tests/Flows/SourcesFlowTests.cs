/*
 * Follows one LocalFeed worker through the sources page. A line that is not a message gives it one
 * error while it stays connected. The errors dialog, closed with true, clears the count. Dismiss
 * first stops the worker and, when called again, removes its row.
 */
using App.Serialization;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Threading;
using DialogHostAvalonia;
using PackageBrowser;
using Xunit;

namespace Pellaren.EEW.Tests.Flows;

public class SourcesFlowTests {
	[AvaloniaFact]
	public async Task PageFollowsWorkersErrorsClearAndDismissStopsThenRemoves() {
		using var feed = new LocalFeedSource("not a message");
		var page = new SourceWorkerListViewModel();
		MainApplication.Instance.ReportHost.Add(feed.Worker);
		await LocalFeedSource.Until(() => page.Items.Any(i => i.SourceWorker == feed.Worker && i.ErrorCount == 1));
		var row = page.Items.Single(i => i.SourceWorker == feed.Worker);
		Assert.Equal(LocalizeExtension.Localize("/State/Connected"), row.StatusText);

		// The errors dialog closed with its "clear" result clears them.
		List<string?> raised = [];
		row.PropertyChanged += (_, e) => raised.Add(e.PropertyName);
		new Window { Content = new DialogHost { Identifier = @"global\cre-access" } }.Show();
		// The dialog is started, UI jobs run so it opens, and it is closed with the true result
		// before the task is awaited.
		var dialog = row.SendReportAsync();
		Dispatcher.UIThread.RunJobs();
		DialogHostService.CloseDialogWithResult(true);
		await dialog;
		Assert.Equal(0, row.ErrorCount);
		Assert.Contains(nameof(row.ErrorCount), raised);

		row.Dismiss();
		// The first Dismiss only stops the worker: its row stays, showing the Dirty state.
		await LocalFeedSource.Until(() => !row.Model.IsRunning());
		Assert.Contains(row, page.Items);
		Assert.Equal(LocalizeExtension.Localize("/State/Dirty"), row.StatusText);
		row.Dismiss();
		await LocalFeedSource.Until(() => page.Items.All(i => i.SourceWorker != feed.Worker));
	}
}
