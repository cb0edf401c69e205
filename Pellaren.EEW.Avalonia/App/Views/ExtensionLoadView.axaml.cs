using Avalonia.Controls;

namespace App.Views;

/// <summary>The load dialog of an ExtensionLoadViewModel: progress, the listed extensions and the load error.</summary>
internal sealed partial class ExtensionLoadView : UserControl {
	public ExtensionLoadView() {
		InitializeComponent();
	}
}
