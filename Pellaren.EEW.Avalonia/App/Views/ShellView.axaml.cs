using System.Windows.Input;
using Avalonia.Controls;
using CommunityToolkit.Mvvm.Input;
using PackageBrowser;

namespace App.Views;

/// <summary>The main view over MainViewModel: its pages, back, and the hosts of dialogs and snackbars.</summary>
public sealed partial class ShellView : UserControl {
	public ShellView() {
		FilterCommand = new RelayCommand<string>(RunAction);
		InitializeComponent();
	}

	public ICommand FilterCommand { get; }

	/// <summary>Opens the page of the id; "BrowseExtensions" is the package browser's page.</summary>
	public void RunAction(string? id) {
		if (id != null && DataContext is MainViewModel vm) vm.Select(id == "BrowseExtensions" ? "Map" : id);
	}
}
