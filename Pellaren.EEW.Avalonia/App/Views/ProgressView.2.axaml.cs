using Avalonia.Controls;

namespace App.Views {
	internal sealed partial class ProgressView3 : UserControl {
		public ProgressView3() {
			// Loads the XAML markup, building the layout and its bindings.
			InitializeComponent(true);
		}
	}
}
