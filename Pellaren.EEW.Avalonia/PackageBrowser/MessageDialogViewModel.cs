/*
 * Holds a dialog's tag, name and description as change-notifying properties generated from the
 * marked fields, plus two item collections.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System.Collections.ObjectModel;

namespace PackageBrowser {
	internal sealed partial class MessageDialogViewModel : ViewModelBase {
		[ObservableProperty]
		private object _tag;
		[ObservableProperty]
		private string _name;
		[ObservableProperty]
		private string _description;
		/// <summary>
		/// Created once and never replaced, so bound views keep this instance and follow its added
		/// or removed items.
		/// </summary>
		public ObservableCollection<ItemModel> Items { get; } = new();
		public ObservableCollection<ItemModel> Archive { get; } = new();
	}
}
