/*
 * Code-behind for an Avalonia user control whose content comes from its markup.
 */
using Avalonia.Controls;

namespace App.Views;

sealed partial class OptionsPanel : UserControl
{
	public OptionsPanel()
	{
		// Builds the markup's control tree; named children exist only after this.
		InitializeComponent();
	}
}
