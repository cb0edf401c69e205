using System.Threading.Tasks;

namespace PackageBrowser {
	/// <summary>
	/// Holds a pending extension load; LoadTask stays null until assigned.
	/// </summary>
	internal sealed class LoadOperation {
		public Task<ExtensionEntry> LoadTask { get; set; }

		public LoadOperation() {
		}

		public LoadOperation(Task<ExtensionEntry> loadTask) {
			LoadTask = loadTask;
		}
	}
}
