/*
 * Holds one feature node for a browsable tree: its tag text, cultures, flags and child items, with
 * included child features loaded lazily. CreateFeatureAsync builds a node and, if that node
 * reports IsLoading, schedules LoadChildrenAsync. A property change named Tint can also start that
 * load, but only when the node is loading and loaded and still has no items. LoadChildrenAsync
 * walks the feature's Includes values, wraps the creation of each child in a LoadOperation and
 * adds it to Items on the UI thread. Tag keys become display text through a generator manager
 * shared by all instances.
 */
#pragma warning disable
using Pellaren.EEW.Features;
namespace PackageBrowser {
    internal sealed partial class FeatureViewModel : ViewModelBase {
        /// <summary>
        /// LoadChildrenAsync reads this field and _featureCulture, and returns without loading when
        /// either is null, as in a node made by the parameterless constructor.
        /// </summary>
        private readonly global::Pellaren.EEW.Features.Feature _feature;
        private readonly global::System.Globalization.CultureInfo _featureCulture;
        private readonly global::Pellaren.EEW.TagTypeKey _key;
        private string _tagValue;
        private global::System.Globalization.CultureInfo _culture;
        private bool _hasValue;
        private string _text;
        private global::System.Globalization.CultureInfo _displayCulture;
        public string TagValue {
            get => _tagValue;
            set => _tagValue = value;
        }
        public global::System.Globalization.CultureInfo Culture {
            get => _culture;
            set => _culture = value;
        }
        public bool HasValue {
            get => _hasValue;
            set => _hasValue = value;
        }
        public string Text {
            get => _text;
            set => _text = value;
        }
        public global::System.Globalization.CultureInfo DisplayCulture {
            get => _displayCulture;
            set => _displayCulture = value;
        }
        /// <summary>
        /// Children and Related are settable, while Tags is get-only; all three start as empty
        /// lists rather than null.
        /// </summary>
        public global::System.Collections.Generic.List<FeatureViewModel> Children { get; set; } = new();
        public global::System.Collections.Generic.List<RichTextSpan> Tags { get; } = new();
        public global::System.Collections.Generic.List<FeatureViewModel> Related { get; set; } = new();
        private bool _isLoaded;
        public bool IsLoaded {
            get => _isLoaded;
            set => _isLoaded = value;
        }
        /// <summary>
        /// In this code, items are added to this collection only through Dispatcher.UIThread.Post,
        /// even when the load runs on a thread-pool thread.
        /// </summary>
        public global::System.Collections.ObjectModel.ObservableCollection<LoadOperation> Items { get; set; } = new();
        /// <summary>
        /// The toolkit generates an IsLoading property with change notification from this field;
        /// OnPropertyChanged and CreateFeatureAsync both test that property.
        /// </summary>
        [global::CommunityToolkit.Mvvm.ComponentModel.ObservablePropertyAttribute]
        private bool _isLoading;
        private static readonly global::System.Collections.Generic.HashSet<global::Pellaren.EEW.TagTypeKey> s_ignoredKeys;
        public FeatureViewModel() {
        }
        public FeatureViewModel(global::Pellaren.EEW.Features.Feature feature, global::System.Globalization.CultureInfo culture, FeatureViewModel parent = null) : this(feature, culture, parent, false) {
        }
        private void ApplyTag(global::Pellaren.EEW.TagTypeKey key, global::System.Globalization.CultureInfo culture) {
            global::System.Globalization.CultureInfo tagCulture = culture;
            // Only the key matters here, because the value passed is null. The culture goes by ref
            // so the generator can replace it, and the replacement is stored in Culture.
            var property = s_propertyGenerator.Generate(new global::System.Collections.Generic.KeyValuePair<global::Pellaren.EEW.TagTypeKey, object>(key, null), ref tagCulture);
            // When the generator returns null, the key's own ToString text is used instead.
            TagValue = property?.Key ?? key.ToString();
            Culture = tagCulture;
        }
        protected override void OnPropertyChanged(global::System.ComponentModel.PropertyChangedEventArgs e) {
            base.OnPropertyChanged(e);
            if (e.PropertyName != "Tint") return;
            if (!IsLoading) return;
            if (!IsLoaded) return;
            // Once any item is present, a repeated Tint change does not add the children again.
            if (Items.Count != 0) return;
            // The load is not awaited here, so it runs on the thread pool while the property
            // change returns.
            global::System.Threading.Tasks.Task.Run(LoadChildrenAsync);
        }
        internal static global::System.Threading.Tasks.Task<FeatureViewModel> CreateFeatureAsync(global::Pellaren.EEW.Features.Feature feature, global::System.Globalization.CultureInfo culture, FeatureViewModel parent = null) {
            // Passes true as the last constructor flag, where the public two- and three-argument
            // constructor passes false.
            var entry = new FeatureViewModel(feature, culture, parent, true);
            // The task is already complete, so the caller gets the node at once and its children
            // arrive later.
            var task = global::System.Threading.Tasks.Task.FromResult(entry);
            if (entry.IsLoading) {
                // The continuation starts LoadChildrenAsync on TaskScheduler.Current; the task it
                // returns is not tracked by the caller.
                task.ContinueWith<global::System.Threading.Tasks.Task>(async _ => await entry.LoadChildrenAsync().ConfigureAwait(true), global::System.Threading.CancellationToken.None, global::System.Threading.Tasks.TaskContinuationOptions.None, global::System.Threading.Tasks.TaskScheduler.Current);
            }
            return task;
        }
        private async global::System.Threading.Tasks.Task LoadChildrenAsync() {
            var feature = _feature;
            if (feature == null) return;
            var culture = _featureCulture;
            if (culture == null) return;
            foreach (var child in feature.GetValues<global::Pellaren.EEW.Features.Feature>(global::Pellaren.EEW.TagTypeKeys.Includes)) {
                // Each child is built through CreateFeatureAsync with this node as its parent, so
                // a child that reports IsLoading loads its own children in turn.
                var item = new LoadOperation(CreateFeatureAsync(child, culture, this));
                global::Avalonia.Threading.Dispatcher.UIThread.Post(() => Items.Add(item));
                // The pause spaces out the additions: ten children take at least about 200 ms to
                // appear.
                await global::System.Threading.Tasks.Task.Delay(20).ConfigureAwait(true);
            }
        }
        /// <summary>
        /// Returns false for any key in the ignored set, such as Name, and true for every other
        /// key.
        /// </summary>
        private static bool MatchesTagKey(global::System.Collections.Generic.KeyValuePair<global::Pellaren.EEW.TagTypeKey, object> tag) => !s_ignoredKeys.Contains(tag.Key);
        static FeatureViewModel() {
            // Sixteen tagged-property generators are combined into one manager that ApplyTag uses
            // for every instance.
            s_propertyGenerator = new global::ReportCore.TaggedPropertyGeneratorManager(new global::Pellaren.EEW.ITaggedPropertyGenerator[] { new global::Pellaren.EEW.TaggedProperties.DescriptionPropertyGenerator(), new global::Pellaren.EEW.TaggedProperties.HypocenterDepthTaggedPropertyGenerator(), new global::Pellaren.EEW.TaggedProperties.IntensityCSISTaggedPropertyGenerator(), new global::Pellaren.EEW.TaggedProperties.IntensityCWASISTaggedPropertyGenerator(), new global::Pellaren.EEW.TaggedProperties.IntensityJMATaggedPropertyGenerator(), new global::Pellaren.EEW.TaggedProperties.IntensityJMALPGMTaggedPropertyGenerator(), new global::Pellaren.EEW.TaggedProperties.IntensityMMITaggedPropertyGenerator(), new global::Pellaren.EEW.TaggedProperties.MagnitudeTaggedPropertyGenerator(), new global::Pellaren.EEW.TaggedProperties.PolarityTaggedPropertyGenerator(), new global::Pellaren.EEW.TaggedProperties.ReportTaggedPropertyGenerator(), new global::Pellaren.EEW.TaggedProperties.SeismicWavePeriodTaggedPropertyGenerator(), new global::Pellaren.EEW.TaggedProperties.SvaTaggedPropertyGenerator(), new global::Pellaren.EEW.TaggedProperties.TideTaggedPropertyGenerator(), new global::Pellaren.EEW.TaggedProperties.TimeTaggedPropertyGenerator(), new global::Pellaren.EEW.TaggedProperties.TsunamiArrivalTaggedPropertyGenerator(), new global::Pellaren.EEW.TaggedProperties.TsunamiHeightTaggedPropertyGenerator() });
            // Seven keys that MatchesTagKey rejects, including Includes, which LoadChildrenAsync
            // reads separately for child features.
            s_ignoredKeys = new() {
                global::Pellaren.EEW.TagTypeKeys.Is,
                global::Pellaren.EEW.TagTypeKeys.Name,
                global::Pellaren.EEW.TagTypeKeys.At,
                global::Pellaren.EEW.TagTypeKeys.Subject,
                global::Pellaren.EEW.TagTypeKeys.Includes,
                global::Pellaren.EEW.TagTypeKeys.Severity,
                global::Pellaren.EEW.TagTypeKeys.Comment
            };
        }
    }
}
#pragma warning restore
