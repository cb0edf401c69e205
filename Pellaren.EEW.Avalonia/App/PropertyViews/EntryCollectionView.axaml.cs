namespace App.PropertyViews;

using Avalonia.Controls;

/// <summary>
/// A user control listing entries, each with an on/off switch.
/// </summary>
internal sealed partial class EntryCollectionView : UserControl
{
	/// <summary>
	/// Initializes a new instance of the <see cref="EntryCollectionView"/> class.
	/// </summary>
	public EntryCollectionView()
	{
		// Loads the markup, whose bindings resolve by name at runtime.
		InitializeComponent();
	}
}
