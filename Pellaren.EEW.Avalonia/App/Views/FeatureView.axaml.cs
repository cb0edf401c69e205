namespace App.Views;

using Avalonia.Controls;
using System.Diagnostics.CodeAnalysis;
using System.CodeDom.Compiler;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Avalonia.Layout;
using Material.Styles.Assists;
using Material.Styles.Controls;
using Avalonia.Controls.Documents;
using Avalonia.Data;
using Avalonia.Data.Converters;

internal sealed partial class FeatureView : UserControl {

	/// <summary>
	/// 构造函数
	/// </summary>
	public FeatureView() {
		InitializeComponent();
	}
}
