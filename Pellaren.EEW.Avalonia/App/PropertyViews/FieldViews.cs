using global::System.CodeDom.Compiler;
using global::System.Diagnostics.CodeAnalysis;
using global::Avalonia.Controls;
using global::Avalonia.Markup.Xaml;

namespace App.PropertyViews
{
    internal sealed partial class SummaryView : global::Avalonia.Controls.UserControl
    {
        public SummaryView()
        {
            InitializeComponent();
        }
    }
}

namespace App.PropertyViews
{
    internal sealed partial class SelectionView : global::Avalonia.Controls.UserControl
    {
        public SelectionView()
        {
            InitializeComponent();
        }
    }
}
