/*
 * Builds the settings screen's view model. The constructor creates the fixed pages, then fills
 * PageItems with one dialog view model per extension registry entry and rebuilds that list
 * whenever ExtensionManager raises Changed. Leaving the screen either way saves the shared
 * GeneratorContext to file.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using App.Serialization;
using Avalonia.Controls;
using Avalonia.Input;
using Components;

namespace PackageBrowser {
	internal sealed partial class SettingsViewModel : ViewModelBase, IItemListView {
		public string PageTitle => LocalizeExtension.Localize(StringLookup.Decoder<StringLookup.DefaultKey>.GetString(ChunkGroupA.GroupAChunk4, 1938, 8, 137, 2027240713));
		public string Title => PageTitle;
		public ObservableCollection<BuilderDialogViewModel> PageItems => m_pageItems;
		public GeneratorContext CurrentInstance => m_app;

		[CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
		private int m_selectedIndex;

		[CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
		private ExtensionsViewModel m_extensionsPage;

		private readonly ObservableCollection<BuilderDialogViewModel> m_pageItems;

		[CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
		private HillshadeViewModel m_hillshadePage;

		[CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
		private DevelopViewModel m_developPage;

		[CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
		private AssemblyCatalog m_aboutPage;

		private void UpdatePageItems() {
			// Clearing first makes each rebuild from the Changed handler replace the list instead
			// of appending to it.
			PageItems.Clear();
			// Non-automatic collectors come first (false sorts before true), then ordinal key
			// order keeps ties deterministic.
			foreach (var i in m_components.Entries.OrderBy(it => it.Value.Collector.IsAutomatic).ThenBy(it => it.Key, StringComparer.Ordinal)) {
				// A fresh culture is read for each entry because GetName takes it by ref and may
				// change it, so one component's change does not carry into the next.
				var culture = Pellaren.EEW.SharedCultures.CurrentUICulture;
				// The cast throws for a collector that is not an INamedComponent; the entry key is
				// used only when GetName returns null.
				PageItems.Add(new BuilderDialogViewModel(i.Value, ((Pellaren.EEW.ComponentModel.INamedComponent)i.Value.Collector).GetName(ref culture) ?? i.Key));
			}
		}

		public SettingsViewModel() {
			m_registry = ExtensionManager.Instance;
			m_components = ExtensionRegistry.Instance;
			m_selectedIndex = 180339521 + ResourceValues.TableValue620;
			m_extensionsPage = new ExtensionsViewModel();
			m_pageItems = new ObservableCollection<BuilderDialogViewModel>();
			m_hillshadePage = new HillshadeViewModel();
			m_developPage = new DevelopViewModel();
			m_aboutPage = new AssemblyCatalog();
			m_app = GeneratorContext.Instance;
			// UpdatePageItems reads m_components, so it has to run after the registry fields are
			// assigned.
			UpdatePageItems();
			// Pages are rebuilt when ExtensionManager changes even though they are read from
			// ExtensionRegistry.
			m_registry.Changed += (sender, e) => UpdatePageItems();
		}
		private readonly ExtensionManager m_registry;
		private readonly ExtensionRegistry m_components;
		private readonly GeneratorContext m_app;

		public void RefreshInstance() {
			// Saves the shared context, so changes made on every page are written together here.
			GeneratorContext.Instance.SaveToFile();
		}
		public void OnLeave() => RefreshInstance();
		public void OnBackLeave() => RefreshInstance();
	}
}
