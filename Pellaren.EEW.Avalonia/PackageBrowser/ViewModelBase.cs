/*
 * Common base that gives view models ObservableObject's property-change notification.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace PackageBrowser {
	internal abstract class ViewModelBase : ObservableObject {
		protected ViewModelBase() {
		}
	}
}
