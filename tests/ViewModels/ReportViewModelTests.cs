/*
 * Builds ReportModel instances with a helper and feeds them through a ReportGrouper into the
 * report host, card and item view models. It checks which reports show as visible cards or as
 * alerts, how revision captions read, and how a property line is built from runs. It also checks
 * how FeatureIndexer orders result sets and when it raises Changed. Unit and Revision are minimal
 * key records.
 */
using System.Globalization;
using Avalonia.Controls.Documents;
using Avalonia.Headless.XUnit;
using PackageBrowser;
using Pellaren.EEW.Report;
using ReportCore;
using Xunit;

namespace Pellaren.EEW.Tests.ViewModels;

/// <summary>
/// A unit is covered only by another unit with the same name.
/// </summary>
sealed record Unit(string Name) : IReportUnitKey {
	public bool IsCoveredBy(IReportUnitKey other) => other is Unit u && u.Name == Name;
}

sealed record Revision(int? Serial, bool IsFinalRevision = false, bool IsCancellation = false) : IReportRevisionKey;

public class ReportViewModelTests {
	/// <summary>
	/// Every report shares the event id "E", so reports given to one grouper can land in one group.
	/// </summary>
	static ReportModel Report(string id, IReportRevisionKey? key = null, string[]? units = null, string location = "", int specificity = 0, DateTimeOffset? invalidated = null) => new() {
		Id = id, EventId = "E", Title = id, Location = location, LocationSpecificity = specificity, RevisionKey = key,
		UnitKeys = (units ?? []).Select(u => (IReportUnitKey)new Unit(u)).ToArray(), InvalidatedTime = invalidated,
	};

	[AvaloniaFact]
	public void HostSplitsTrackersIntoVisibleAndHiddenCards() {
		var grouper = new ReportGrouper();
		ReportModel[] reports = [
			Report("a", units: ["x"]),
			Report("b", units: ["x", "y"], location: "Tokyo", specificity: 2),
			Report("c", new Revision(1, IsCancellation: true), location: "Cancelled place", specificity: 5),
			Report("d", invalidated: DateTimeOffset.Now.AddMinutes(-1)),
			Report("e"),
		];
		foreach (var r in reports) grouper.OnReport(r);
		var host = new Host();
		host.LoadReports(grouper.GetGroup(reports[0])!);

		// Newest first; "a" is covered by the later "b", "c" is cancelled and "d" has expired.
		Assert.Equal(["e", "b"], host.Reports.Select(c => c.Heading));
		Assert.Equal(["d", "c", "a"], host.Alerts.Select(c => c.Heading));
		Assert.True(host.IsBusy);
		// The summary's place comes from the most specific report the tracker does not hide.
		Assert.Equal("Tokyo", host.Suffix);
	}

	[AvaloniaTheory]
	[InlineData(null, false, false, null)]
	[InlineData(3, false, false, "#3")]
	[InlineData(3, true, false, "#3 (final)")]
	[InlineData(null, false, true, "Cancelled")]
	public void RevisionCaptions(int? serial, bool final, bool cancel, string? caption) {
		// No key is given when there is neither a serial nor a cancellation, and then no caption
		// is expected.
		var key = serial == null && !cancel ? null : new Revision(serial, final, cancel);
		Assert.Equal(caption, new ReportItemViewModel(Report("a", key)).Caption);
	}

	[AvaloniaTheory]
	[InlineData("", "M7.4")]
	[InlineData("x", "M (x)7.4")]
	public void PropertyLineClosesOnlyAnOpenedBracket(string suffix, string line) {
		var span = new RichTextSpan(new TaggedProperty(new(TagTypeKeys.Magnitude, 7.4), "M", "7.4", CultureInfo.InvariantCulture, false)) { Suffix = suffix };
		Assert.Equal(line, string.Concat(span.Inlines.OfType<Run>().Select(r => r.Text)));
	}

	[AvaloniaFact]
	public void CardShowsRevisionsNewestFirstAndCaptionsDisplayableOnes() {
		var grouper = new ReportGrouper();
		var first = Report("a", new Revision(1));
		grouper.OnReport(first);
		var card = new ReportCardViewModel(grouper.GetGroup(first)!.Single());
		Assert.Equal("#1", card.Caption);
		// A lone revision with no serial has no caption to show.
		var other = new ReportGrouper();
		var unnumbered = Report("b", new Revision(null));
		other.OnReport(unnumbered);
		Assert.Null(new ReportCardViewModel(other.GetGroup(unnumbered)!.Single()).Caption);

		// A second revision with the same id updates the existing tracker rather than adding one.
		grouper.OnReport(Report("a", new Revision(2)));
		card.LoadReport(grouper.GetGroup(first)!.Single());
		Assert.Equal("#2", card.Caption);
		// After LoadReport, the card lists revisions newest first and selects the newest.
		Assert.Equal(["#2", "#1"], card.Items.Select(i => i.Caption));
		Assert.Same(card.Items[0], card.SelectedItem);
	}

	[AvaloniaFact]
	public void IndexerOrdersResultSetsAndLeadsWithAPinnedOne() {
		var indexer = new FeatureIndexer(new MapElementContext());
		int changed = 0;
		indexer.Changed += (_, _) => changed++;
		// Nodes are ordered by their number, giving -1, 0, 1, 2. First stays null while the node
		// numbered 0 leads, and is set only once the -1 node is in front.
		ResultSet list = new(1), group = new(0), pinned = new(-1), last = new(2);
		indexer.AddNode(list);
		indexer.AddNode(group);
		Assert.Null(indexer.First);
		indexer.AddNode(pinned);
		indexer.AddNode(last);
		Assert.Equal([pinned, group, list, last], indexer.Nodes);
		Assert.Same(pinned, indexer.First);
		// Only changes at the front change the leader.
		Assert.Equal(3, changed);
		indexer.RemoveNode(pinned);
		Assert.Null(indexer.First);
		Assert.Equal(4, changed);
	}
}
