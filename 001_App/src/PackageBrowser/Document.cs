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
		[ObservableProperty]
		IBrush m_textBrush = Brushes.DimGray;
		[ObservableProperty]
		string m_suffix = "";

		public abstract string Header { get; }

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
		/// One shared table for all instances. Every generator except the description one uses the
		/// short text form.
		/// </summary>
		static readonly ReportCore.TaggedPropertyGeneratorMap s_generators = new(new ArrayWrapper<ITaggedPropertyGenerator>(new ITaggedPropertyGenerator[] {
			new DescriptionPropertyGenerator(),
			new HypocenterDepthTaggedPropertyGenerator { Length = TaggedPropertyLength.Short },
			new IntensityCSISTaggedPropertyGenerator { Length = TaggedPropertyLength.Short },
			new IntensityCWASISTaggedPropertyGenerator { Length = TaggedPropertyLength.Short },
			new IntensityJMATaggedPropertyGenerator { Length = TaggedPropertyLength.Short },
			new IntensityJMALPGMTaggedPropertyGenerator { Length = TaggedPropertyLength.Short },
			new IntensityMMITaggedPropertyGenerator { Length = TaggedPropertyLength.Short },
			new MagnitudeTaggedPropertyGenerator { Length = TaggedPropertyLength.Short },
			new PolarityTaggedPropertyGenerator { Length = TaggedPropertyLength.Short },
			new ReportTaggedPropertyGenerator { Length = TaggedPropertyLength.Short },
			new SeismicWavePeriodTaggedPropertyGenerator { Length = TaggedPropertyLength.Short },
			new SvaTaggedPropertyGenerator { Length = TaggedPropertyLength.Short },
			new TideTaggedPropertyGenerator { Length = TaggedPropertyLength.Short },
			new TimeTaggedPropertyGenerator { Length = TaggedPropertyLength.Short },
			new TsunamiArrivalTaggedPropertyGenerator { Length = TaggedPropertyLength.Short },
			new TsunamiHeightTaggedPropertyGenerator { Length = TaggedPropertyLength.Short },
		}));

		static RichTextSpan ConvertProperty(ReportProperty p) {
			var culture = p.Culture;
			// A tag with a null value skips the generators, and the line wraps the raw property
			// instead. The generators may change only the local culture copy, never p.Culture.
			var property = p.Tag.Value != null
				? s_generators.Generate(p.Tag, ref culture)
				: null;
			return property is null ? new(p) : new(property);
		}

		protected override void OnPropertyChanged(PropertyChangedEventArgs args) {
			base.OnPropertyChanged(args);
			switch (args.PropertyName) {
				case nameof(Suffix):
				case nameof(Value):
					RebuildInlines();
					// Setting IsHighlighted raises another change event, but it falls to the
					// default branch, so this never recurses. The line is highlighted when either
					// Suffix or Value has text.
					IsHighlighted = !string.IsNullOrEmpty(Suffix) || !string.IsNullOrEmpty(Value);
					break;
				default:
					break;
			}
		}
		protected void RebuildInlines() {
			// Clearing first keeps repeated Suffix or Value changes from piling up runs.
			Inlines.Clear();
			if (!string.IsNullOrEmpty(Suffix))
				Inlines.Add(new Run(Suffix));
			// With an empty Value, the line shows only the suffix, or nothing if the suffix is
			// empty too.
			if (string.IsNullOrEmpty(Value)) return;
			// The separating space is added only when a suffix run comes before the value.
			if (Inlines.Count > 0)
				Inlines.Add(new Run(" "));
			var ia = new Run(Value);
			ia.FontSize = 10;
			Inlines.Add(ia);
		}
	}
}
