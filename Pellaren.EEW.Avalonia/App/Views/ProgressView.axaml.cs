/*
 * Code-behind for an Avalonia user control whose layout is defined in XAML.
 */
using Avalonia.Controls;

namespace App.Views {
	internal sealed partial class ProgressView : UserControl {
		public ProgressView() {
			// Loads the XAML-defined child controls into this instance.
			InitializeComponent();
		}
	}
}
