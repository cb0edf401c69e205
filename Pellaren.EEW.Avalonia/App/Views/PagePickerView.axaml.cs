/*
 * Shows a list of Host items, stores the pick in the PackageSelectionViewModel taken from
 * DataContext, and asks the nearest enclosing PageHost to navigate to it.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.VisualTree;
using PackageBrowser;

namespace App.Views;

internal sealed partial class PagePickerView : UserControl {
	public static readonly DirectProperty<PagePickerView, Host?> SelectedItemProperty =
		AvaloniaProperty.RegisterDirect<PagePickerView, Host?>(nameof(SelectedItem), o => o.SelectedItem, (o, v) => o.SelectedItem = v, null, BindingMode.TwoWay, true);
	PackageSelectionViewModel? _viewModel;
	/// <summary>
	/// Cached on first use, so DataContext must be set before then; later DataContext changes are
	/// ignored.
	/// </summary>
	PackageSelectionViewModel ViewModel => _viewModel ??= (PackageSelectionViewModel)(DataContext ?? throw new InvalidOperationException("DataContext is not set."));
	public Host? SelectedItem {
		get => ViewModel.SelectedPackage;
		set => ViewModel.SelectedPackage = value;
	}

	public PagePickerView() {
		InitializeComponent();
	}
	void ListBox_SelectionChanged(object? sender, SelectionChangedEventArgs e) {
		if (SelectedItem is null) return;
		// Does nothing when no PageHost ancestor exists.
		this.FindAncestorOfType<PageHost>()?.NavigateTo(SelectedItem);
	}
}
