#pragma warning disable 105

using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Styling;

namespace App.Views;

/// <summary>
/// XamlView.axaml 的交互逻辑
/// </summary>
internal sealed class XamlView : UserControl {
	public XamlView()
	{
		InitializeComponent();
	}

	[global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
	[global::System.CodeDom.Compiler.GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.13.0")]
	public void InitializeComponent(bool loadXaml = true)
	{
		if (loadXaml)
		{
			AvaloniaXamlLoader.Load(this);
		}
	}
}
