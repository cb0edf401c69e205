/*
 * Avalonia user control whose constructor only loads its markup-defined layout.
 */
using Avalonia.Controls;

namespace App.Views {
	sealed partial class AboutView : UserControl {
		public AboutView() {
			InitializeComponent();
		}
	}
}
