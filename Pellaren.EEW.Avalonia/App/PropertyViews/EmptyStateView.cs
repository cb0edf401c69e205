/*
 * Avalonia user control whose constructor only loads its XAML-defined layout through
 * InitializeComponent.
 */
using Avalonia.Controls;
namespace App.PropertyViews
{
    internal sealed partial class EmptyStateView : UserControl
    {
        public EmptyStateView()
        {
            InitializeComponent();
        }
    }
}
