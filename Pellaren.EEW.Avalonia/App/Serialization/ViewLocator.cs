using System;
using System.Collections.Generic;
using App.Views;
using App.PropertyViews;
using PackageBrowser;
using PropertyBindings;
using Avalonia.Controls;
using Avalonia.Controls.Templates;

namespace App.Serialization {
	internal sealed class ViewLocator : IDataTemplate {
		/// <summary>
		/// Returns null for null data; otherwise builds a new control on every call, using a
		/// factory looked up once per runtime type and reused for later instances of that type.
		/// </summary>
		public Control Build(object data) {
			if (data == null) {
				return null;
			}
			Type type = data.GetType();
			// The cache is keyed by the exact runtime type, so the base-type walk in CreateFactory
			// runs only the first time a type is seen.
			if (!factoryCache.TryGetValue(type, out Func<Control> factory)) {
				factoryCache.Add(type, factory = CreateFactory(data, type));
			}
			return factory();
		}
		/// <summary>
		/// Walks up the inheritance chain until a type is found in ViewMap; e.g. an unmapped
		/// subclass of MainViewModel recurses once to MainViewModel and gets ShellView.
		/// </summary>
		private static Func<Control> CreateFactory(object data, Type type) {
			var state = new BuildState {
				Data = data,
			};
			// A null type means the chain passed object without a match; ViewModelBase stops the
			// walk so its own ancestors are never looked up.
			if (type == null || type == typeof(ViewModelBase)) {
				return new Func<Control>(state.CreateFallbackView);
			}
			// On a hit the view type is written straight into the state, which the returned
			// delegate reads when it runs.
			if (ViewMap.TryGetValue(type, out state.ViewType)) {
				return new Func<Control>(state.CreateViewFromType);
			}
			return CreateFactory(state.Data, type.BaseType);
		}
		public bool Match(object data) {
			return data is ViewModelBase;
		}
		private readonly Dictionary<Type, Func<Control>> factoryCache = new Dictionary<Type, Func<Control>>();
		private static readonly IReadOnlyDictionary<Type, Type> ViewMap = new Dictionary<Type, Type>
		{
			{ typeof(MessageDialogViewModel), typeof(MessageDialogView) },
			{ typeof(BuilderListViewModel), typeof(BuilderListView) },
			{ typeof(PropertyListViewModel), typeof(PropertyListView) },
			{ typeof(BuilderDialogViewModel), typeof(BuilderDialogView) },
			{ typeof(SourceWorkerListViewModel), typeof(SourceWorkerListView) },
			{ typeof(CacheEntryViewModel), typeof(CacheEntryView) },
			{ typeof(FeatureViewModel), typeof(FeatureView) },
			{ typeof(ExtensionFilter), typeof(ProgressView) },
			{ typeof(ExtensionLoadViewModel), typeof(ExtensionLoadView) },
			{ typeof(MainViewModel), typeof(ShellView) },
			{ typeof(ReportListViewModel), typeof(ItemListView) },
			{ typeof(ReportPageViewModel), typeof(PageHost) },
			{ typeof(TextSetting), typeof(TextSettingView) },
			{ typeof(FieldOption), typeof(SummaryView) },
			{ typeof(FieldSelector), typeof(SelectionView) },
			{ typeof(LocalizedProperty), typeof(LocalizedPropertyView) },
			{ typeof(DownloadPanel), typeof(DownloadPanelView) },
			{ typeof(RepositoryViewModel), typeof(RepositoryView) },
			{ typeof(PackageSelectionViewModel), typeof(PagePickerView) },
			{ typeof(Host), typeof(PagesView) },
			{ typeof(ReportCardViewModel), typeof(ReportCardView) },
			{ typeof(ReportItemViewModel), typeof(ReportItemView) },
			{ typeof(AssemblyCatalog), typeof(AboutView) },
			{ typeof(DevelopViewModel), typeof(EditorView) },
			{ typeof(ExtensionsViewModel), typeof(FileDropView) },
			{ typeof(HillshadeViewModel), typeof(OptionsPanel) },
			{ typeof(SettingsViewModel), typeof(SettingsView) },
		};
		/// <summary>
		/// Holds the values the factory delegates need, so each factory is a bound instance method
		/// rather than a lambda.
		/// </summary>
		private sealed class BuildState {
			public object Data;
			public Type ViewType;
			internal Control CreateFallbackView() {
				return new TextBlock {
					Text = "No view for type '" + Data.GetType().FullName + "'",
				};
			}
			internal Control CreateViewFromType() {
				// Needs a public parameterless constructor on the view type; Activator throws if
				// there is none, and the cast throws if the type is not a Control.
				return (Control)Activator.CreateInstance(ViewType);
			}
		}
	}
}
