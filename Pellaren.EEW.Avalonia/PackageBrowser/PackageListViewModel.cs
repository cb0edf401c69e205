/*
 * Holds the package browser's list state and the localized texts of one package version.
 * PackageListViewModel keeps its own copy of the given extensions, replaces the filtered
 * collection on each Filter call, and starts a details fetch whenever the selection changes.
 * LocalizedPackageInfo reads the display name, description and license from the version's
 * metadata, falling back from the UI culture through its parent cultures.
 */
using App.Views;
using CommunityToolkit.Mvvm.ComponentModel;
using Pellaren.EEW;
using Pellaren.Packages;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading;

namespace PackageBrowser {
	sealed partial class PackageListViewModel : ViewModelBase {
		readonly PackageInfoFetcher fetcher;
		readonly CancellationToken ct;
		/// <summary>
		/// Items are enumerated once into a new collection. Both properties start as the same
		/// instance, so the full list is shown until Filter is first called.
		/// </summary>
		public PackageListViewModel(IEnumerable<ExtensionViewModel> items, PackageInfoFetcher fetcher, CancellationToken ct) {
			var all = new ObservableCollection<ExtensionViewModel>();
			foreach (var item in items) all.Add(item);
			AllPackages = all;
			FilteredPackages = AllPackages;
			this.fetcher = fetcher;
			this.ct = ct;
		}
		[ObservableProperty]
		private ObservableCollection<ExtensionViewModel> _AllPackages;
		/// <summary>
		/// Resets every item in the full list, including those hidden by the current filter.
		/// </summary>
		public void RefreshAll() {
			foreach (var item in AllPackages) item.Reset();
		}
		/// <summary>
		/// A new collection is assigned instead of editing the old one, so the property change
		/// notifies bound views. The filter always runs over AllPackages, so successive filters
		/// replace each other rather than combine.
		/// </summary>
		public void Filter(Func<ExtensionViewModel, bool> filter) {
			var list = new ObservableCollection<ExtensionViewModel>();
			foreach (var item in AllPackages.Where(filter)) list.Add(item);
			FilteredPackages = list;
		}
		[ObservableProperty]
		private ExtensionViewModel _SelectedPackage;
		/// <summary>
		/// Clearing the selection clears the details. Without a fetcher, the previous details stay
		/// as they are. Each new selection starts a fetch with the token given at construction.
		/// </summary>
		partial void OnSelectedPackageChanged(ExtensionViewModel value) {
			if (value is null) SelectedPackageDetails = null;
			else if (fetcher is not null) SelectedPackageDetails = new DeferredResult<ExtensionViewModel>(value.FetchDetailsAsync(fetcher, ct));
		}
		[ObservableProperty]
		private ObservableCollection<ExtensionViewModel> _FilteredPackages;
		[ObservableProperty]
		private DeferredResult<ExtensionViewModel> _SelectedPackageDetails;
	}
	abstract class LocalizedPackageInfo : ViewModelBase {
		private readonly VersionInfo _version;
		private readonly string _id;
		private string _displayName;
		private readonly CultureInfo _displayNameCulture;
		private readonly string _description;
		private readonly CultureInfo _descriptionCulture;
		private readonly string _license;
		private readonly CultureInfo _licenseCulture;

		public VersionInfo Version { get => _version; }
		public string Id { get => _id; }
		/// <summary>
		/// Only DisplayName can be replaced by subclasses after construction.
		/// </summary>
		public string DisplayName { get => _displayName; protected set => _displayName = value; }
		public CultureInfo DisplayNameCulture { get => _displayNameCulture; }
		public string Description { get => _description; }
		public CultureInfo DescriptionCulture { get => _descriptionCulture; }
		public string License { get => _license; }
		public CultureInfo LicenseCulture { get => _licenseCulture; }

		/// <summary>
		/// Id is the version's own string; texts come from its metadata in the UI culture.
		/// </summary>
		protected LocalizedPackageInfo(VersionInfo version) {
			_version = version;
			_id = version.Version;
			// The culture is read once, so a later change of UI culture does not update these
			// texts.
			var culture = SharedCultures.CurrentUICulture;
			SelectLocalized(version.Metadata, "DisplayName", culture, out _displayName, out _displayNameCulture);
			SelectLocalized(version.Metadata, "Description", culture, out _description, out _descriptionCulture);
			SelectLocalized(version.Metadata, "License", culture, out _license, out _licenseCulture);
		}

		/// <summary>
		/// A missing key yields a null text and a null culture.
		/// </summary>
		protected static void SelectLocalized(IDictionary<string, LocalizedMetadataValueCollection> metadata, string key, CultureInfo culture, out string value, out CultureInfo valueCulture) {
			if (!metadata.TryGetValue(key, out var copt)) { value = null; valueCulture = null; return; }
			SelectLocalized(copt, culture, out value, out valueCulture);
		}
		/// <summary>
		/// For example, de-AT tries de-AT, then de, then the invariant culture. After the invariant
		/// culture it stops with nulls. The returned culture comes from the matched entry, not from
		/// the requested culture.
		/// </summary>
		private static void SelectLocalized(LocalizedMetadataValueCollection copt, CultureInfo culture, out string value, out CultureInfo valueCulture) {
			if (copt.TryGetValue(culture.Name, out var v)) {
				value = v.Value;
				valueCulture = SharedCultures.Get(v.Culture);
			}
			else if (culture.Equals(CultureInfo.InvariantCulture)) { value = null; valueCulture = null; }
			else SelectLocalized(copt, culture.Parent, out value, out valueCulture);
		}
	}
}
