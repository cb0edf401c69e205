/*
 * Gathers files from a drag-and-drop or a file picker and sends both into HandleFilesDrop.
 * HandleFilesDrop shows a filter dialog built from those items and the view model's extensions,
 * and opens a load dialog only when that dialog returns a selection collection.
 */
using App.Serialization;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Platform.Storage;
using Avalonia.VisualTree;
using Components;
using PackageBrowser;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace App.Views {
	internal sealed partial class FileDropView : UserControl {
		ExtensionsViewModel? _viewModel;
		/// <summary>
		/// Internal data
		/// </summary>
		ExtensionsViewModel InternalData => _viewModel ??= (ExtensionsViewModel)(DataContext ?? throw new InvalidOperationException());

		public FileDropView() {
			InitializeComponent();
		}

		void OnDragEnter(object? sender, DragEventArgs e) {
			// Only drags that carry files get the copy effect; all others are refused.
			if (e.DataTransfer.Contains(DataFormat.File))
				e.DragEffects = DragDropEffects.Copy;
			else
				e.DragEffects = DragDropEffects.None;
		}
		async void OnDrop(object? sender, DragEventArgs e) {
			var files = e.DataTransfer.TryGetFiles();
			if (files != null && files.Length != 0) await HandleFilesDrop(files);
		}

		async Task HandleFilesDrop(IEnumerable<IStorageItem> items) {
			// The filter is disposed when the method returns, after both dialogs have finished.
			using var filter = new ExtensionFilter(items, InternalData.Extensions);
			// Any other result skips loading.
			if (await DialogHostService.ShowDialog(filter) is ICollection<ExtensionSelection>) {
				await Task.Yield();
				await DialogHostService.ShowDialog(new ExtensionLoadViewModel());
			}
		}

		async void BrowseButton_Click(object? sender, RoutedEventArgs e) {
			var provider = MainApplication.Instance.StorageProvider;
			if (provider == null) return;
			var files = await provider.OpenFilePickerAsync(filesDialogOptions);
			// Cancelling the picker yields an empty list, which does nothing.
			if (files.Count > 0)
				await HandleFilesDrop(files);
		}
		static readonly FilePickerOpenOptions filesDialogOptions = new() {
			FileTypeFilter = [new FilePickerFileType(LocalizeExtension.Localize("DragDropMessageBoxControl.AllFiles")) {
				Patterns = ["*"]
			}]
		};

		void ActionButton_Click(object? sender, RoutedEventArgs e) {
			var shell = this.FindAncestorOfType<ShellView>();
			if (shell == null) return;
			shell.RunAction("BrowseExtensions");
		}
	}
}
