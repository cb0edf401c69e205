/*
 * Report page whose root page is a package selection built in the constructor. The page shares
 * ReportGroups with that selection, and OnReportSelected moves between report items.
 */
using System.Collections;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using CommunityToolkit.Mvvm.ComponentModel;

namespace PackageBrowser
{
	[SuppressMessage("Performance", "CA1812")]
	internal sealed partial class ReportPageViewModel : NavigationViewModel, IItemListView
	{
		public string Title => Pellaren.EEW.Report.ReportModule.DefaultName;
		public ReportListViewModel ReportList => m_reportList;
		[ObservableProperty]
		private IEnumerable? m_itemsSource;
		[ObservableProperty]
		private ObservableCollection<Host> m_reportGroups = [];
		[ObservableProperty]
		private Pellaren.EEW.Report.ReportTheme m_currentDetail;
		private readonly PackageSelectionViewModel m_packageSelection;
		private readonly ReportListViewModel m_reportList = new();

		partial void OnReportGroupsChanged(ObservableCollection<Host> value)
		{
			// A replaced collection must be handed on, or the selection would keep showing the old
			// one.
			m_packageSelection.Packages = value;
		}

		public ReportPageViewModel() : base(new PackageSelectionViewModel())
		{
			// The cast holds because RootPage is the instance passed to the base constructor.
			m_packageSelection = (PackageSelectionViewModel)RootPage;
			m_packageSelection.Packages = ReportGroups;
		}

		public void OnReportSelected(ReportItemViewModel? item)
		{
			// Leaves an open report item first; a null item then only goes back.
			if (CurrentPage is ReportItemViewModel) GoBack();
			if (item != null)
				NavigateTo(item);
		}
	}
}
