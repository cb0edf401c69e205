/*
 * Holds one list entry that summarizes a report and is the base for subclasses that supply Header,
 * which Title repeats. SetItem fills the observable properties from a severity, a location, a
 * predicate, a time and the report's properties. Any change to Suffix or Value rebuilds the inline
 * text runs and updates the highlight flag. Each report property becomes a rich text span through
 * one shared static generator map; when no span can be generated, the span wraps the raw property.
 */
using Avalonia.Controls.Documents;
using Avalonia.Media;
using CommunityToolkit.Mvvm.ComponentModel;
using Pellaren.EEW;
using Pellaren.EEW.Report;
using Pellaren.EEW.TaggedProperties;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;

namespace PackageBrowser {
	abstract partial class Document : ViewModelBase, IItemListView {
		/// <summary>
		/// Starts dim gray until SetItem replaces it with the severity color.
		/// </summary>
		[ObservableProperty]
		IBrush m_textBrush = Brushes.DimGray;
		[ObservableProperty]
		string m_suffix = "";

		public abstract string Header { get; }
		public string Title => Header;

		[ObservableProperty]
		string m_value = "";
		[ObservableProperty]
		bool m_isHighlighted;
		[ObservableProperty]
		CultureInfo? m_culture;
		[ObservableProperty]
		string? m_caption;
		[ObservableProperty]
		string? m_tooltip;
		[ObservableProperty]
		TimeZoneInfo? m_timeZone;
		[ObservableProperty]
		CultureInfo? m_displayCulture;
		[ObservableProperty]
		RichTextSpan? m_taggedProperty;

		/// <summary>
		/// RebuildInlines clears and refills this collection in place, and assigning a new
		/// collection through the setter raises no change notification.
		/// </summary>
		public InlineCollection Inlines {
			get => m_inlines;
			set => m_inlines = value;
		}
		InlineCollection m_inlines = [];

		public ObservableCollection<RichTextSpan> Entries {
			get => m_entries;
			set => m_entries = value;
		}
		ObservableCollection<RichTextSpan> m_entries = [];

		/// <summary>
		/// All instances share this map, and every generator except the description one is set to
		/// narrow length.
		/// </summary>
		static readonly ReportCore.TaggedPropertyGeneratorMap s_generators = new(Array.AsReadOnly(new ITaggedPropertyGenerator[] {
			new DescriptionPropertyGenerator(),
			new HypocenterDepthTaggedPropertyGenerator { Length = TaggedPropertyLength.Narrow },
			new IntensityCSISTaggedPropertyGenerator { Length = TaggedPropertyLength.Narrow },
			new IntensityCWASISTaggedPropertyGenerator { Length = TaggedPropertyLength.Narrow },
			new IntensityJMATaggedPropertyGenerator { Length = TaggedPropertyLength.Narrow },
			new IntensityJMALPGMTaggedPropertyGenerator { Length = TaggedPropertyLength.Narrow },
			new IntensityMMITaggedPropertyGenerator { Length = TaggedPropertyLength.Narrow },
			new MagnitudeTaggedPropertyGenerator { Length = TaggedPropertyLength.Narrow },
			new PolarityTaggedPropertyGenerator { Length = TaggedPropertyLength.Narrow },
			new ReportTaggedPropertyGenerator { Length = TaggedPropertyLength.Narrow },
			new SeismicWavePeriodTaggedPropertyGenerator { Length = TaggedPropertyLength.Narrow },
			new SvaTaggedPropertyGenerator { Length = TaggedPropertyLength.Narrow },
			new TideTaggedPropertyGenerator { Length = TaggedPropertyLength.Narrow },
			new TimeTaggedPropertyGenerator { Length = TaggedPropertyLength.Narrow },
			new TsunamiArrivalTaggedPropertyGenerator { Length = TaggedPropertyLength.Narrow },
			new TsunamiHeightTaggedPropertyGenerator { Length = TaggedPropertyLength.Narrow },
		}));

		static RichTextSpan ConvertProperty(ReportProperty p) {
			var culture = p.Culture;
			// Only tags with a non-null value go to the map. The culture is passed by ref, but the
			// possibly updated value is not used afterward.
			var property = p.Tag.Value != null
				? s_generators.Generate(p.Tag, ref culture)
				: null;
			// A tag without a value, or a null result from the map, falls back to a span built
			// from the ReportProperty itself.
			return property is null ? new(p) : new(property);
		}

		protected override void OnPropertyChanged(PropertyChangedEventArgs args) {
			base.OnPropertyChanged(args);
			switch (args.PropertyName) {
				case nameof(Suffix):
				case nameof(Value):
					RebuildInlines();
					// True when either the location text or the time text is non-empty; for
					// example, Suffix "" with Value "" leaves it false.
					IsHighlighted = !string.IsNullOrEmpty(Suffix) || !string.IsNullOrEmpty(Value);
					break;
				default:
					break;
			}
		}
		/// <summary>
		/// The summary line: location, then the time in the report's time zone; the brush follows
		/// the severity, the first property heads the line and the rest follow it.
		/// </summary>
		protected void SetItem(float severity, Localized<string>? location, Localized<string>? predicate, Localized<DateTimeOffset?>? time, TimeZoneInfo? timeZone, ReportProperty? first, IEnumerable<ReportProperty> rest) {
			// The severity color comes from the shared generator context's color scheme and is
			// copied channel by channel into an Avalonia color.
			var color = App.Serialization.GeneratorContext.Instance.ColorScheme.GetColor(severity);
			TextBrush = new SolidColorBrush(Color.FromArgb(color.A, color.R, color.G, color.B));
			Culture = location?.Culture;
			Tooltip = predicate?.Value;
			TimeZone = timeZone;
			DisplayCulture = time?.Culture;
			// Suffix and Value each trigger a rebuild of the inlines in OnPropertyChanged when
			// their value changes.
			Suffix = location?.Value ?? "";
			// The time is converted to timeZone when one is given and otherwise keeps its own
			// offset. It is formatted with the "g" pattern in the time's culture, and a null time
			// gives empty text.
			Value = time?.Value is DateTimeOffset t ? (timeZone == null ? t : TimeZoneInfo.ConvertTime(t, timeZone)).ToString("g", time.Culture) : "";
			TaggedProperty = first == null ? null : ConvertProperty(first);
			Entries.FromEnumerable(rest.Select(ConvertProperty));
		}

		protected void RebuildInlines() {
			Inlines.Clear();
			if (!string.IsNullOrEmpty(Suffix))
				Inlines.Add(new Run(Suffix));
			// With no time, only the location run remains. The space separator is added only when
			// a location run comes before the time.
			if (string.IsNullOrEmpty(Value)) return;
			if (Inlines.Count > 0)
				Inlines.Add(new Run(" "));
			var ia = new Run(Value);
			ia.FontSize = 10;
			Inlines.Add(ia);
		}
	}
}
