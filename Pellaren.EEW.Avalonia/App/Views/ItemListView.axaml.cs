/*
 * Passes each item change in a ReportListViewModel to the nearest enclosing PageHost. The
 * ItemChanged subscription follows DataContext, moving off the previous view model before
 * attaching to the new one.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Avalonia.VisualTree;
using PackageBrowser;

namespace App.Views
{
    internal sealed partial class ItemListView : UserControl
    {
        private ReportListViewModel _viewModel;

        public ItemListView()
        {
            InitializeComponent();
        }

        protected override void OnDataContextChanged(EventArgs e)
        {
            base.OnDataContextChanged(e);
            // Detach first so a replaced view model no longer drives selection through this view.
            if (_viewModel != null)
                _viewModel.ItemChanged -= OnItemChanged;
            _viewModel = DataContext as ReportListViewModel;
            if (_viewModel != null)
                _viewModel.ItemChanged += OnItemChanged;
        }

        private void OnItemChanged(object sender, ReportItemViewModel oldValue, ReportItemViewModel newValue)
        {
            // If no PageHost is among the ancestors, the change is ignored.
            this.FindAncestorOfType<PageHost>()?.SelectReport(newValue);
        }
    }
}
