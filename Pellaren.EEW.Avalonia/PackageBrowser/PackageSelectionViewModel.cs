/*
 * Holds the hosts to choose from and the selected one, and resets that selection to null whenever
 * OnBackEnter is called.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System.Collections.ObjectModel;

namespace PackageBrowser {
	sealed partial class PackageSelectionViewModel : ViewModelBase, IItemListView {
		public string Title => InternalStrings.CommonUpgradeOptions_PrevVersion;
		public ObservableCollection<Host> Packages {
			get => packages;
			set => packages = value;
		}
		[ObservableProperty]
		Host selectedPackage;
		public void OnBackEnter() => ClearSelectedPackage();
		public void ClearSelectedPackage() {
			SelectedPackage = null;
		}
		/// <summary>
		/// The generated SelectedPackage setter calls this before storing the new value, so the
		/// previous host clears its own selection; a null old value is skipped.
		/// </summary>
		partial void OnSelectedPackageChanging(Host oldValue, Host newValue) => oldValue?.ClearSelection();
		ObservableCollection<Host> packages = [];
	}
}
