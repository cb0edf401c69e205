/*
 * Top-level window whose layout InitializeComponent loads from its XAML.
 */
using Avalonia.Controls;

namespace App.Views;

internal sealed partial class MainWindow : Window {
	public MainWindow() {
		InitializeComponent();
	}
}
