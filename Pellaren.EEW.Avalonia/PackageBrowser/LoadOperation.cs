using System.Threading.Tasks;

namespace PackageBrowser {
	/// <summary>
	/// Holds a pending feature load; LoadTask stays null until assigned.
	/// </summary>
	internal sealed class LoadOperation {
		public Task<FeatureViewModel> LoadTask { get; set; }

		public LoadOperation() {
		}

		public LoadOperation(Task<FeatureViewModel> loadTask) {
			LoadTask = loadTask;
		}
	}
}
