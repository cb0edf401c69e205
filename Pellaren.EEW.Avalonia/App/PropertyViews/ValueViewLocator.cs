/*
 * Chooses an Avalonia control for each ValueViewModel by trying type-keyed factories, then
 * convertible types, then enumerable entry-collection hosts, and finally an empty-state view. The
 * button panel opens an entry-collection dialog on its own data context.
 */
using App.Serialization;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Interactivity;
using PropertyBindings;
using System;
using System.Collections;
using System.Collections.Generic;

#pragma warning disable IDE0060

namespace App.PropertyViews {
	partial class ButtonPanelView : UserControl {
		public ButtonPanelView() {
			this.InitializeComponent();
		}

		private async void OnTestClick(object? sender, RoutedEventArgs e) {
			var view = new EntryCollectionView() {
				DataContext = this.DataContext
			};
			await DialogHostService.ShowDialog(view).ConfigureAwait(true);
		}
	}

	partial class StringValueView : UserControl {
		public StringValueView() {
			this.InitializeComponent();
		}
	}

	class ValueViewLocator : IDataTemplate {
		/// <summary>
		/// Keys are matched exactly, but lookup walks base types, so any enum type reaches the Enum
		/// entry through its base System.Enum.
		/// </summary>
		static readonly Dictionary<Type, Func<Control>> s_factories = new() {
			{ typeof(bool), () => new ToggleSettingsView() },
			{ typeof(Enum), () => new SelectionView() },
			{ typeof(string), () => new StringValueView() },
		};

		public Control? Build(object? param) {
			if (param is ValueViewModel viewModel) return Create(viewModel);
			return null;
		}

		static Control Create(ValueViewModel viewModel) {
			var type = viewModel.ValueType;
			var control = CreateByType(viewModel, type);
			if (control != null) return control;
			if (type.IsAssignableTo(typeof(IConvertible))) return new TextSettingView();
			// Collection types get a button panel only when the view model can host entries; other
			// collections fall through to the empty-state view.
			if (type.IsAssignableTo(typeof(IEnumerable)) && viewModel is IEntryCollectionHost) return new ButtonPanelView();
			return new EmptyStateView() {
				DataContext = viewModel
			};
		}

		static Control? CreateByType(ValueViewModel viewModel, Type? type) {
			if (type == null) return null;
			if (s_factories.TryGetValue(type, out var factory)) {
				var control = factory();
				control.DataContext = viewModel;
				return control;
			}
			// Recursion ends when BaseType is null, past System.Object.
			return CreateByType(viewModel, type.BaseType);
		}

		public bool Match(object? data) {
			return data is ValueViewModel;
		}
	}
}
