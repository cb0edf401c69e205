/*
 * Turns a package version's dependency array into display strings, each being the dependency id
 * followed by its version formatted with the current culture, and keeps them in an observable list
 * for binding.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Pellaren.EEW;
using Pellaren.Packages;
using System.Collections.ObjectModel;
using System.Linq;

namespace PackageBrowser {
	sealed class DependencyListViewModel : LocalizedPackageInfo {
		public ObservableCollection<string> Dependencies { get; } = [];
		public DependencyListViewModel(VersionInfo version) : base(version) {
			SetDependencies(version.Dependencies);
		}
		public void SetDependencies(DependencyInfo[] deps) =>
			Dependencies.FromEnumerable(deps.Select((DependencyInfo x) => x.Id + string.Format(SharedCultures.CurrentCulture, InternalStrings.DependencyInfo_VersionFormat, x.Version)));
	}
}
