/*
 * Edits a value as text. The constructor formats the value with the current UI culture, and each
 * text change is converted back to the value type and written.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Pellaren.EEW;
using System;

namespace PropertyBindings {
	internal sealed partial class TextSetting : ValueViewModel {
		/// <summary>
		/// The value as text.
		/// </summary>
		[ObservableProperty]
		string textValue;

		public TextSetting(IValueBinding binding) : base(binding) {
			TextValue = Convert.ToString(Value, SharedCultures.CurrentUICulture);
		}

		partial void OnTextValueChanged(string value) {
			Value = Convert.ChangeType(value, ValueType, SharedCultures.CurrentUICulture);
		}
	}
}
