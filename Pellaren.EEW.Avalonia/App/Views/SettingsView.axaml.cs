/*
 * User control that lazily reads its settings view model from DataContext and caches it.
 */
using Avalonia.Controls;
using PackageBrowser;
using System;
namespace App.Views {
	sealed partial class SettingsView : UserControl {
		SettingsViewModel? _context;
		/// <summary>
		/// Throws when DataContext is null; once cached, later DataContext changes are ignored.
		/// </summary>
		SettingsViewModel Context => _context ??= (SettingsViewModel?)DataContext ?? throw new InvalidOperationException();
		public SettingsView() {
			InitializeComponent();
		}
	}
}
