using Avalonia.Controls;

namespace App.Views;

internal sealed partial class ItemCollectionView : UserControl
{
    public ItemCollectionView()
    {
        // Loads the paired XAML markup; without it the control renders empty.
        InitializeComponent();
    }
}
