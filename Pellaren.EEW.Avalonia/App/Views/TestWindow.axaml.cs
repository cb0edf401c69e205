using Avalonia.Controls;

namespace App.Views {
	internal sealed partial class MainView5: UserControl {
		/// <summary>
		/// Parameterless constructor lets the XAML loader and previewer create the view.
		/// </summary>
		public MainView5() {
			// Loads the markup; its compiled bindings expect a PackageManagerViewModel
			// DataContext.
			InitializeComponent();
		}
	}
}
