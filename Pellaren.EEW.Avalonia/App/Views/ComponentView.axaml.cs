#pragma warning disable 414
using global::System;
using global::Avalonia.Markup.Xaml;
using global::Avalonia.Metadata;

namespace App.Views
{
    internal sealed partial class ComponentView : global::Avalonia.Controls.UserControl
    {
        public ComponentView() {
            InitializeComponent();
        }
    }
}
#pragma warning restore 414
