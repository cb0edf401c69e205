/*
 * Avalonia user control whose constructor only loads its XAML-defined layout.
 */
using Avalonia.Controls;

namespace App.Views;

sealed partial class PropertyListView : UserControl {
    public PropertyListView() {
        InitializeComponent();
    }
}
