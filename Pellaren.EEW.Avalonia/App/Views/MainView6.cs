using Avalonia.Controls;

namespace App.Views;

internal sealed partial class MainView6 : UserControl
{
    public MainView6()
    {
        // Loads the paired XAML markup; without it the control renders empty.
        InitializeComponent();
    }
}
