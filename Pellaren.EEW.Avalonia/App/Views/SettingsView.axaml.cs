using Avalonia.Controls;
using PackageBrowser;
using System;
namespace App.Views {
	sealed partial class SettingsView : UserControl {
		MainViewModel2? _context;
		/// <summary>
		/// Caches the first DataContext cast; throws if unset, later DataContext changes are
		/// ignored.
		/// </summary>
		MainViewModel2 Context => _context ??= (MainViewModel2?)DataContext ?? throw new InvalidOperationException();
		public SettingsView() {
			InitializeComponent();
		}
	}
}
