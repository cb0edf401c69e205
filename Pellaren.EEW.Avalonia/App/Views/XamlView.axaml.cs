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
internal sealed partial class XamlView : UserControl {
	public XamlView()
	{
		InitializeComponent();
	}
}
