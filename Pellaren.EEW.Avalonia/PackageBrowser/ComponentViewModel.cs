/*
 * Presents one BuildContext as an editable row in a builder dialog. Display properties read the
 * context's descriptor directly, and the Name property writes edits back into that descriptor. The
 * Attach, Detach and Remove commands hand the row to the owning BuilderDialogViewModel, which is
 * held only weakly, so they do nothing once that dialog is gone.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using App.Serialization;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Components;
using Pellaren.EEW;
using Pellaren.EEW.ComponentModel;

namespace PackageBrowser {
	internal sealed partial class ComponentViewModel : ViewModelBase {
		private readonly BuildContext Model;
		/// <summary>
		/// Weak, so a row does not keep its dialog alive; each command checks TryGetTarget first
		/// and returns quietly if the target has been collected.
		/// </summary>
		private readonly WeakReference<BuilderDialogViewModel> _host;
		private readonly bool _isFixed;
		public BuildContext Change { get { return Model; } }
		public string DisplayName {
			get {
				BuildRequest descriptor = Model.Descriptor;
				object state = Model.State;
				IBuilder builder = Model.Builder;
				CultureInfo culture = SharedCultures.CurrentUICulture;
				// Takes the first non-null of: the descriptor name (an empty name counts as null),
				// the names given by state and builder, their type names, then the descriptor
				// type; with Name "", the chain moves on to the state's GetName.
				return NullIfEmpty(descriptor.Name)
					?? (state as INamedComponent)?.GetName(ref culture)
					?? ((INamedComponent)builder)?.GetName(ref culture)
					?? state?.GetType().Name
					?? builder?.GetType().Name
					?? descriptor.Type;
			}
		}
		public bool IsFixed { get { return _isFixed; } }
		public bool IsRemoval { get { return Model.Descriptor.IsRemoval; } }
		/// <summary>
		/// Removal rows show their title dimmed.
		/// </summary>
		public double TitleOpacity { get { return IsRemoval ? 0.5 : 1; } }
		public float RowHeight { get { return IsRemoval ? Material.Styles.Themes.MaterialThemeBase.Unit4 : Material.Styles.Themes.MaterialThemeBase.Unit2; } }
		public bool CanRemove { get { return IsFixed && IsRemoval; } }
		public bool IsDefault { get { return IsFixed && !IsRemoval; } }
		private static string NullIfEmpty(string value) { return string.IsNullOrEmpty(value) ? null : value; }
		public ComponentViewModel(BuilderDialogViewModel host, BuildContext model, bool editable) {
			Model = model;
			_host = new WeakReference<BuilderDialogViewModel>(host);
			_isFixed = editable;
			Name = Model.Descriptor.Name;
			_propertyEditor = new PropertyListViewModel(model.State, model.Descriptor.ObjectProperties);
		}

		[RelayCommand]
		public static void Reset() { DialogHostService.CloseDialog(); }

		[RelayCommand]
		public void Attach() {
			if (!_host.TryGetTarget(out var target)) return;
			target.SelectedEntry = this;
		}
		[RelayCommand]
		public void Detach() {
			if (!_host.TryGetTarget(out var target)) return;
			target.EnableEntry(this);
		}
		[RelayCommand]
		public void Remove() {
			if (!_host.TryGetTarget(out var target)) return;
			target.DisableEntry(this);
		}

		#region Observable Properties

		[ObservableProperty]
		private string _Name;
		/// <summary>
		/// Edits write straight through to the descriptor, and DisplayName is re-raised because it
		/// reads that same name; clearing the name lets DisplayName fall back down its chain.
		/// </summary>
		partial void OnNameChanged(string value) {
			Model.Descriptor.Name = value;
			OnPropertyChanged(nameof(DisplayName));
		}

		[ObservableProperty]
		private PropertyListViewModel _propertyEditor;

		#endregion // Observable Properties
	}
}
