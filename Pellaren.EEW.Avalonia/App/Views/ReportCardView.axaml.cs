/*
 * Avalonia user control whose constructor only loads its layout from markup.
 */
using Avalonia.Controls;

namespace App.Views;

internal sealed partial class ReportCardView : UserControl {
	public ReportCardView() {
		// Controls declared in the AXAML layout exist only after this call.
		InitializeComponent();
	}
}
