namespace App.Views2;

using Avalonia.Controls;

/// <summary>
/// A user control listing entries, each with an on/off switch.
/// </summary>
internal sealed partial class MainView2 : UserControl
{
	/// <summary>
	/// Initializes a new instance of the <see cref="MainView2"/> class.
	/// </summary>
	public MainView2()
	{
		// Loads the markup, whose bindings resolve by name at runtime.
		InitializeComponent();
	}
}
