/*
 * Avalonia user control whose constructor builds its visual content from paired XAML markup.
 */
using Avalonia.Controls;

namespace App.Views;

internal sealed partial class SourceWorkerListView : UserControl
{
    public SourceWorkerListView()
    {
        InitializeComponent();
    }
}
