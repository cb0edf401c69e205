/*
 * Turns a ReportModel into this document's display state: a heading from the title plus any
 * source, a localized revision or cancellation caption, the culture, and the item handed to
 * SetItem, whose severity comes from the first property.
 */
using System.Globalization;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using Pellaren.EEW;
using Pellaren.EEW.Report;
using Pellaren.EEW.Surveys;

namespace PackageBrowser {
	abstract partial class ReportViewModelBase : Document {
		internal ReportModel Model;

		[ObservableProperty]
		string _heading;

		protected void UpdateFromReport(ReportModel model, bool noRevision = false) {
			Model = model;
			string title = model.Title ?? "";
			if (!string.IsNullOrWhiteSpace(model.Source)) title += $" ({model.Source})";
			Heading = title;

			// The caption is cleared when noRevision is set or the key is not an
			// IReportRevisionKey, which includes a null key.
			if (noRevision || model.RevisionKey is not IReportRevisionKey key) {
				Caption = null;
			}
			else {
				using (var locale = LocalizedResource.GetInstance(model.Culture)) {
					var ms = locale.RootMessageStringSet;
					if (key.IsCancellation) {
						Caption = ms.GetString("Cancellation") ?? "-";
					}
					else {
						// Without a localized format the fallback is "#{0}", so serial 3 gives
						// "#3".
						Caption = string.Format(model.Culture, ms.GetString(key.IsFinalRevision ? "Revision.Final" : "Revision") ?? "#{0}", key.Serial);
					}
				}
			}

			Culture = model.Culture;
			var first = model.Properties.FirstOrDefault();
			var rest = model.Properties.Skip(1);

			// With no properties, first is null and the severity falls back to
			// AdditionalReportSeverity.
			float severity = first?.Severity ?? IReportSubSurveyItem<Survey>.AdditionalReportSeverity;

			SetItem(
				severity,
				new(model.Location, model.Culture),
				new(model.Predicate, model.Culture),
				new(model.Time, model.Culture),
				model.TimeZone,
				first,
				rest
			);
		}

		protected static bool IsRevisionDisplayable(IReportRevisionKey key) {
			// A null key counts as displayable; otherwise the key needs a serial, a cancellation
			// or a final revision.
			return key == null || key.Serial != null || key.IsCancellation || key.IsFinalRevision;
		}
	}
}
