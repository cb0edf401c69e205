using System.Collections;

namespace PackageBrowser;

interface IItemListView {
	string Title { get; }

	IEnumerable Items => null;

	void Initialize() { }
	void Reset() { }
	void Refresh() { }
	void Shutdown() { }

	// Navigation hooks: entered, left for a pushed page, entered again on back, left on back.
	void OnEnter() { }
	void OnLeave() { }
	void OnBackEnter() { }
	void OnBackLeave() { }
}
