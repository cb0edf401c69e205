/*
 * Chooses a value view model from the binding's type. Registered types come first, found by
 * walking up the base types, then IConvertible, then IEnumerable, then a plain ValueViewModel.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace PropertyBindings {
    internal static class ViewModelFactory {
        public static ValueViewModel Create(IValueBinding binding) {
            var type = binding.BindingType;
            var viewModel = CreateByRegisteredType(binding, type);
            if (viewModel != null) return viewModel;
            // The order matters: string is both IConvertible and IEnumerable, but the registered
            // entry catches it first.
            if (type.IsAssignableTo(typeof(IConvertible))) return new TextSetting(binding);
            if (type.IsAssignableTo(typeof(IEnumerable))) return CommandViewModel.CreateFor(binding);
            return new ValueViewModel(binding);
        }

        static ValueViewModel CreateByRegisteredType(IValueBinding binding, Type type) {
            // The walk stops once BaseType returns null.
            if (type == null) return null;
            if (s_creators.TryGetValue(type, out var creator)) return creator(binding);
            return CreateByRegisteredType(binding, type.BaseType);
        }

        /// <summary>
        /// An enum type such as DayOfWeek is not listed itself, but its base type Enum is, so it
        /// gets a FieldSelector.
        /// </summary>
        static readonly Dictionary<Type, ViewModelCreator> s_creators = new() {
            { typeof(Enum), binding => new FieldSelector(binding) },
            { typeof(string), binding => new ValueViewModel(binding) },
        };

        delegate ValueViewModel ViewModelCreator(IValueBinding binding);
    }
}
