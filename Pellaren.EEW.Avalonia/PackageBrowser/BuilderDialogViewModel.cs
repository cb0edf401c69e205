/*
 * Keeps a list of component view models that mirrors a ComponentBinder's contexts, sorted by
 * EntryComparer, and lets the user add, enable, disable and edit them through dialogs. The
 * constructor first loads the binder's existing Changes, then subscribes to its add and remove
 * events so the list follows the binder from then on. Run shows the builder list, asks the binder
 * to add the chosen builder, reports any failure, and then selects the new entry. Selecting an
 * entry opens its edit view, and closing that view clears the selection.
 */
using App.Serialization;
using App.Views;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Components;
using Pellaren.EEW;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;

namespace PackageBrowser {
	internal sealed partial class BuilderDialogViewModel : ViewModelBase {
		public string Title { get { return _menuName; } }
		public ObservableCollection<ComponentViewModel> Entries { get { return _roots; } }

		/// <summary>
		/// Mirrors the binder's IsAutomatic flag, which also feeds the third constructor argument
		/// of each entry.
		/// </summary>
		public bool IsAvailable { get { return _script.IsAutomatic; } }

		[ObservableProperty]
		private ComponentViewModel? _selectedEntry;

		private readonly ComponentBinder _script;
		private readonly string _menuName;
		/// <summary>
		/// Replaced as a whole on every extension reload, so later Run calls show the current
		/// builders.
		/// </summary>
		private BuilderListViewModel _addDialogViewModel;
		private readonly ObservableCollection<ComponentViewModel> _roots;

		private static readonly EntryComparer _CompareDefault = new();

		public BuilderDialogViewModel(ComponentBinder script, string menuName) {
			ArgumentNullException.ThrowIfNull(menuName);
			_script = script;
			_menuName = menuName;
			_addDialogViewModel = new BuilderListViewModel(script.Collector.Builders);
			_roots = new ObservableCollection<ComponentViewModel>();
			foreach (var c in script.Changes) OnStructureChanged(null, c);
			script.ComponentAdded += OnStructureChanged;
			script.ComponentRemoved += OnStructureDeleted;
			ExtensionManager.Instance.Changed += OnReloaded;
		}

		/// <summary>
		/// Tells the compiler that the field is assigned, so its non-null declaration holds after
		/// any call.
		/// </summary>
		[MemberNotNull(nameof(_addDialogViewModel))]
		private void ResetAddDialog() {
			_addDialogViewModel = new BuilderListViewModel(_script.Collector.Builders);
		}

		private void OnReloaded(object? sender, EventArgs e) {
			ResetAddDialog();
		}

		private void OnStructureChanged(object? sender, BuildContext e) {
			// The flag is true only when the binder is automatic and the descriptor has zero
			// builder properties.
			ComponentViewModel eventNode = new(this, e, _script.IsAutomatic && e.Descriptor.BuilderProperties.Count == 0);
			// Binary search only works if _roots stays sorted by EntryComparer; every insert goes
			// through the found index, so order holds. A negative result is the bitwise complement
			// of the insertion point.
			int index = _roots.BinarySearch(eventNode, _CompareDefault);
			// An entry that compares equal to an existing one (same priority and same State type
			// name) is inserted beside it.
			_roots.Insert(index < 0 ? ~index : index, eventNode);
		}

		private void OnStructureDeleted(object? sender, BuildContext e) {
			// Removal matches the removed context itself, as several entries can compare equal.
			int index = _roots.ToList().FindIndex(entry => entry.Change == e);
			if (index < 0) return;
			_roots.RemoveAt(index);
		}

		[RelayCommand]
		private async Task Run() {
			// Resuming on the captured context keeps the binder calls and the follow-up dialogs on
			// the dialog's thread.
			var result = await DialogHostService.ShowDialog(_addDialogViewModel).ConfigureAwait(true);
			// A null result means the dialog was closed without a choice, so nothing is added.
			if (result == null) return;
			// The dialog's result is unboxed as a builder and request pair; any other type throws
			// InvalidCastException.
			var (builder, request) = ((IBuilder, BuildRequest))result;
			bool added;
			try {
				// The request is passed by ref, so the binder may replace it, and the selection
				// below uses the updated value.
				added = _script.TryAddKey(builder, ref request);
			}
			catch (BuildException ex) {
				await DialogHostService.ShowDialog(
					new MessageDialogViewModel {
						Name = LocalizeExtension.Localize("创建动作"),
						Description = ex.GetFullMessage(),
						Archive = { new CommandItem(LocalizeExtension.Localize("OK"), null) },
					}
				).ConfigureAwait(false);
				return;
			}
			if (!added) {
				await DialogHostService.ShowDialog(
					new MessageDialogViewModel {
						Name = LocalizeExtension.Localize("创建动作"),
						Description = LocalizeExtension.Localize("ActionNotAdded"),
						Archive = { new CommandItem(LocalizeExtension.Localize("OK"), null) },
					}
				).ConfigureAwait(false);
				return;
			}
			GeneratorContext.Instance.SaveToFile();
			// Single throws unless exactly one entry's descriptor equals the request.
			SelectedEntry = _roots.Single(entry => entry.Change.Descriptor == request);
		}

		public void EnableEntry(ComponentViewModel nodeViewModel) {
			_script.RestoreComponent(nodeViewModel.Change);
			GeneratorContext.Instance.SaveToFile();
		}

		public void DisableEntry(ComponentViewModel nodeViewModel) {
			_script.RemoveComponent(nodeViewModel.Change);
			GeneratorContext.Instance.SaveToFile();
		}

		/// <summary>
		/// This is the hook generated for SelectedEntry. Setting the value back to null on close
		/// comes through here again and stops at the null check.
		/// </summary>
		partial void OnSelectedEntryChanged(ComponentViewModel? value) {
			if (value == null) return;
			ComponentView view = new() { DataContext = value };
			DialogHostService.ShowDialogWithClosing(view, (sender, e) => {
				SelectedEntry = null;
				// Keeps a rename made in the edit view.
				GeneratorContext.Instance.SaveToFile();
			});
		}

		/// <summary>
		/// Entries sort by ascending priority, then by the ordinal full type name of State. A null
		/// context sorts before any other, and a null State name sorts before any non-null name.
		/// For example, priorities 1 and 2 put 1 first; at equal priority, the name A.X sorts
		/// before A.Y.
		/// </summary>
		sealed class EntryComparer : IComparer<BuildContext>, IComparer<ComponentViewModel> {
			public int Compare(BuildContext? x, BuildContext? y) {
				if (x == null) return y == null ? 0 : -1;
				if (y == null) return 1;
				int result = x.Descriptor.Priority.CompareTo(y.Descriptor.Priority);
				if (result != 0) return result;
				return StringComparer.Ordinal.Compare(x.State?.GetType().FullName, y.State?.GetType().FullName);
			}

			public int Compare(ComponentViewModel? x, ComponentViewModel? y) {
				return Compare(x?.Change, y?.Change);
			}
		}
	}
}
