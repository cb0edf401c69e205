using Avalonia.Controls;
namespace App.Views;
internal sealed partial class CacheEntryView : UserControl {
    /// <summary>
    /// DataContext must expose Entries, PurgeCommand and ResetCommand, resolved by reflection.
    /// </summary>
    public CacheEntryView() {
        InitializeComponent();
    }
}
