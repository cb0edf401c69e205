using System.Threading.Tasks;
using DialogHostAvalonia;

namespace App.Serialization {
	/// <summary>
	/// Dialogs nest as a stack over two host identifiers: each Show takes the next host and each
	/// Close releases the most recent one, so opens and closes must pair up.
	/// </summary>
	static class DialogHostService {
		static readonly string[] Froms = [@"global\cre-access", @"global\sla"];
		static int _i = 0;
		public static Task<object> ShowDialog(object content) => DialogHost.Show(content, Froms[_i++]);
		public static Task<object> ShowDialogWithClosing(object content, DialogClosingEventHandler handler) => DialogHost.Show(content, Froms[_i++], handler);
		public static void CloseDialog() { DialogHost.Close(Froms[--_i]); }
		public static void CloseDialogWithResult(object data) { DialogHost.Close(Froms[--_i], data); }
	}
}
