/*
 * Two Avalonia user controls whose constructors do nothing but load the interface defined in their
 * paired markup.
 */
#pragma warning disable MA0016, MA0096, MA0104, MA0158, MA0162, MA0166, MA0169, MA0173
namespace App.PropertyViews
{
	internal sealed partial class ToggleSettingsView : Avalonia.Controls.UserControl
	{
		/// <summary>
		/// Passing true makes the generated method load that markup.
		/// </summary>
		public ToggleSettingsView() => InitializeComponent(true);
	}

	internal sealed partial class TextSettingView : Avalonia.Controls.UserControl
	{
		public TextSettingView() => InitializeComponent(true);
	}
}
