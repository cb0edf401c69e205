using global::System.CodeDom.Compiler;
using global::System.Diagnostics.CodeAnalysis;
using global::Avalonia.Controls;
using global::Avalonia.Markup.Xaml;

namespace App.Views2
{
    internal sealed class SummaryView : global::Avalonia.Controls.UserControl
    {
        public SummaryView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// InitializeComponent
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.13.0")]
        [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverageAttribute()]
        public void InitializeComponent(bool loadXaml = true)
        {
            if (loadXaml)
            {
                global::Avalonia.Markup.Xaml.AvaloniaXamlLoader.Load(this);
            }
        }
    }
}

namespace App.Views2
{
    internal sealed class SelectionView : global::Avalonia.Controls.UserControl
    {
        public SelectionView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// InitializeComponent
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.13.0")]
        [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverageAttribute()]
        public void InitializeComponent(bool loadXaml = true)
        {
            if (loadXaml)
            {
                global::Avalonia.Markup.Xaml.AvaloniaXamlLoader.Load(this);
            }
        }
    }
}
