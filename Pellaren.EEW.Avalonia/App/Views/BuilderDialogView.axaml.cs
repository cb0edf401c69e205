using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace App.Views;

internal sealed partial class BuilderDialogView : UserControl
{
    /// <summary>
    /// Code-behind for the add-component dialog; its layout and bindings live in the paired XAML.
    /// </summary>
    public BuilderDialogView()
    {
        // Must run before any bindings or named controls are used.
        InitializeComponent();
    }
}
