/*
 * Purge empties each listed extension's staging directory and drops its manager entry, then closes
 * the dialog; Reset only closes it.
 */
using App.Serialization;
using CommunityToolkit.Mvvm.Input;
using Components;
using System.Collections.ObjectModel;
using System.IO;

namespace PackageBrowser {
	internal sealed partial class CacheEntryViewModel : ViewModelBase {
		public ObservableCollection<Components.ExtensionViewModel> Entries { get; } = new();

		public CacheEntryViewModel(Components.ExtensionViewModel entry) {
			Entries = new() { entry };
		}

		[RelayCommand]
		public void Purge() {
			foreach (var item in Entries) {
				var entryDir = ExtensionManager.GetStagingPath(item.EffectiveExtension);
				if (Directory.Exists(entryDir)) {
					Directory.Delete(entryDir, true);
				}
				// Recreating the directory leaves an empty staging folder, whether or not one
				// existed.
				Directory.CreateDirectory(entryDir);
				ExtensionManager.Instance.RemoveEntry(item.EffectiveExtension);
			}
			// Listeners are told once, after every entry is removed.
			ExtensionManager.Instance.NotifyChanged();
			DialogHostService.CloseDialog();
		}

		[RelayCommand]
		public static void Reset() {
			DialogHostService.CloseDialog();
		}
	}
}
