using Avalonia.Controls;

namespace App.Views {
	internal sealed partial class RepositoryView: UserControl {
		/// <summary>
		/// Parameterless constructor lets the XAML loader and previewer create the view.
		/// </summary>
		public RepositoryView() {
			// Loads the markup; its compiled bindings expect a RepositoryViewModel
			// DataContext.
			InitializeComponent();
		}
	}
}
