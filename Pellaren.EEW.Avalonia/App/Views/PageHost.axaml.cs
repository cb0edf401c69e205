/*
 * Hosts a report page, forwarding navigation and report selection to the ReportPageViewModel taken
 * from its DataContext.
 */
using Avalonia.Controls;
using PackageBrowser;
using System;

namespace App.Views {
	internal sealed partial class PageHost : UserControl {
		private ReportPageViewModel? viewModel;
		private ReportPageViewModel ViewModel {
			get {
				if (viewModel != null) return viewModel;
				// On first access the DataContext is cast and cached, so later DataContext changes
				// are ignored. A null DataContext throws InvalidOperationException, and a
				// DataContext of another type fails the cast.
				var dataContext = DataContext ?? throw new InvalidOperationException();
				return viewModel = (ReportPageViewModel)dataContext;
			}
		}
		public PageHost() {
			InitializeComponent();
		}
		public void NavigateTo(IItemListView view) {
			ViewModel.NavigateTo(view);
		}
		public void SelectReport(ReportItemViewModel item) {
			ViewModel.OnReportSelected(item);
		}
	}
}
