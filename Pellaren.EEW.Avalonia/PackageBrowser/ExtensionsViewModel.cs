/*
 * Keeps a read-only list of the extension manager's entries, sorted by assembly name and rebuilt
 * in full on every registry Changed event.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Components;

namespace PackageBrowser {
	internal sealed partial class ExtensionsViewModel : ViewModelBase {
		[CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
		private IReadOnlyCollection<Components.ExtensionViewModel> m_extensions;

		[MemberNotNull(nameof(m_extensions))]
		private void UpdateExtensions() {
			var extensions = new List<Components.ExtensionViewModel>();
			extensions.AddRange(m_registry.Entries.OrderBy(it => it.EffectiveExtension.AssemblyName));
			Extensions = extensions.AsReadOnly();
		}
		private readonly ExtensionManager m_registry = ExtensionManager.Instance;

		/// <summary>
		/// The field initializer runs before this constructor body, so m_registry is already set
		/// when the first UpdateExtensions call reads it.
		/// </summary>
		public ExtensionsViewModel() {
			UpdateExtensions();
			m_registry.Changed += (sender, e) => UpdateExtensions();
		}
	}
}
