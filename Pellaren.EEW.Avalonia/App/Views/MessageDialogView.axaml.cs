using Avalonia.Controls;

namespace App.Views;

/// <summary>The message dialog of a MessageDialogViewModel: title, text and a button per item.</summary>
internal sealed partial class MessageDialogView : UserControl {
	public MessageDialogView() {
		InitializeComponent();
	}
}
