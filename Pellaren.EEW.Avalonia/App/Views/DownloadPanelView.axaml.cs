/*
 * Avalonia user control whose constructor loads its XAML-defined layout.
 */
using Avalonia.Controls;

namespace App.Views {
	internal sealed partial class DownloadPanelView : UserControl {
		public DownloadPanelView() {
			InitializeComponent(true);
		}
	}
}
