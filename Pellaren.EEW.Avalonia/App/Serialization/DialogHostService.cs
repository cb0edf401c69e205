/*
 * Shows and closes DialogHost dialogs on two host identifiers used as a stack: a show takes the
 * host at the current depth and then raises it, and a close lowers it first, so closes must come
 * in reverse order of shows.
 */
using System.Threading.Tasks;
using DialogHostAvalonia;

namespace App.Serialization {
	static class DialogHostService {
		static readonly string[] HostIds = [@"global\cre-access", @"global\sla"];
		/// <summary>
		/// Count of open dialogs; a third nested show indexes past HostIds and throws.
		/// </summary>
		static int _depth = 0;
		public static Task<object> ShowDialog(object content) => DialogHost.Show(content, HostIds[_depth++]);
		public static Task<object> ShowDialogWithClosing(object content, DialogClosingEventHandler handler) => DialogHost.Show(content, HostIds[_depth++], handler);
		public static void CloseDialog() { DialogHost.Close(HostIds[--_depth]); }
		public static void CloseDialogWithResult(object data) { DialogHost.Close(HostIds[--_depth], data); }
	}
}
