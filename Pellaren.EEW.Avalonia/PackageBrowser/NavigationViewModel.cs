/*
 * Keeps a page history for the browser: NavigateTo pushes the current page onto a stack and shows
 * the new one, GoBack pops it back, and each CurrentPage change recomputes IsRootPage against the
 * constructor's page.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System.Collections.Generic;
using System.ComponentModel;

namespace PackageBrowser {
	abstract partial class NavigationViewModel : ViewModelBase {
		[ObservableProperty]
		private bool m_canGoBack;
		private readonly Stack<IItemListView> m_backStack;
		private IItemListView? m_rootPage;
		[ObservableProperty]
		private bool m_isRootPage;
		[ObservableProperty]
		private IItemListView m_currentPage;

		protected NavigationViewModel(IItemListView p) {
			m_backStack = new Stack<IItemListView>();
			m_isRootPage = true;
			CurrentPage = RootPage = p;
		}

		protected IItemListView RootPage {
			get => m_rootPage!;
			private set => m_rootPage = value;
		}

		[RelayCommand]
		public void NavigateTo(IItemListView cp) {
			m_backStack.Push(CurrentPage);
			// The incoming page's enter hook runs before CurrentPage switches, and the outgoing
			// page's leave hook runs after.
			cp.OnEnter();
			var lp = CurrentPage;
			CurrentPage = cp;
			lp.OnLeave();
			CanGoBack = true;
		}

		[RelayCommand]
		public void GoBack() {
			if (m_backStack.TryPop(out IItemListView? p)) {
				p.OnBackEnter();
				var lp = CurrentPage;
				CurrentPage = p;
				lp.OnBackLeave();
			}
			// CanGoBack is recomputed even when the stack was already empty, which leaves it
			// false.
			CanGoBack = m_backStack.Count > 0;
		}

		protected override void OnPropertyChanged(PropertyChangedEventArgs e) {
			base.OnPropertyChanged(e);
			if (e.PropertyName == nameof(CurrentPage))
				IsRootPage = CurrentPage == RootPage;
		}
	}
}
