/*
 * Holds an item's displayed content and optional command as observable properties generated from
 * the two fields.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System.Windows.Input;

namespace PackageBrowser {
	partial class ItemModel : ViewModelBase {
		[ObservableProperty]
		object m_content;
		[ObservableProperty]
		ICommand? m_command;

		public ItemModel(object content, ICommand? command) {
			Content = content;
			Command = command;
		}
	}
}
