/*
 * Holds a value read from a binding and writes every change back to that binding.
 */
using System;
using CommunityToolkit.Mvvm.ComponentModel;
using PackageBrowser;

namespace PropertyBindings {
    internal partial class ValueViewModel : ViewModelBase {
        readonly IValueBinding _binding;

        [ObservableProperty]
        object _value;

        public Type ValueType => _binding.BindingType;

        public ValueViewModel(IValueBinding binding) {
            _binding = binding;
            // Setting the field skips OnValueChanged, so the first read is not written back.
            _value = binding.GetValue();
        }

        partial void OnValueChanged(object value) {
            _binding.SetValue(value);
        }
    }
}
