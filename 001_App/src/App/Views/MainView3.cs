#pragma warning disable 414
using global::System;
using global::Avalonia.Markup.Xaml;
using global::Avalonia.Metadata;

namespace App.Views
{
    internal sealed class MainView3 : global::Avalonia.Controls.UserControl
    {
        public MainView3() {
            InitializeComponent();
        }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.13.0"), System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverageAttribute]
        public void InitializeComponent(bool loadXaml = true) {
            if (loadXaml) {
                AvaloniaXamlLoader.Load(this);
            }
        }
    }
}
#pragma warning restore 414
