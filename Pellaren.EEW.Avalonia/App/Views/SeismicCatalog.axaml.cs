using Avalonia.Controls;
namespace App.Views;
internal sealed partial class ItemsView : UserControl {
    /// <summary>
    /// DataContext must expose Items, PrimaryCommand and SecondaryCommand, resolved by reflection.
    /// </summary>
    public ItemsView() {
        InitializeComponent();
    }
}
