#pragma warning disable 414
using global::System;
using global::Avalonia.Markup.Xaml;
using global::Avalonia.Metadata;

namespace App.Views
{
    internal sealed partial class MainView3 : global::Avalonia.Controls.UserControl
    {
        public MainView3() {
            InitializeComponent();
        }
    }
}
#pragma warning restore 414
