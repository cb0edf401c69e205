/*
 * Code-behind for a user control whose constructor only loads its paired XAML markup.
 */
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
/// ReportItemView.axaml 的交互逻辑
/// </summary>
internal sealed partial class ReportItemView : UserControl {
	public ReportItemView()
	{
		// Builds the control tree from markup; named elements exist only after this call.
		InitializeComponent();
	}
}
