/*
 * Gives one property of an owner object a localized display name, a description and an editable
 * value view model. The value view model is chosen by ViewModelFactory and bound through a
 * PropertyRecord. Every value set through it updates the owner and also stores a serialized copy
 * in the shared values dictionary. The name and description are read inside a localization scope
 * for the component's assembly, so each text can be paired with the culture it came from.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using App.Serialization;
using Pellaren.EEW.Core;
using PackageBrowser;

namespace PropertyBindings {
    internal sealed class LocalizedProperty : ViewModelBase, ILocalizedText {
        public string DisplayName { get; }

        public CultureInfo DisplayNameCulture { get; }

        public string Description { get; }

        public CultureInfo DescriptionCulture { get; }

        public ValueViewModel Value { get; }

        string ILocalizedText.PrimaryName => DisplayName;
        CultureInfo ILocalizedText.PrimaryCulture => DisplayNameCulture;
        string ILocalizedText.FallbackName => Description;
        CultureInfo ILocalizedText.FallbackCulture => DescriptionCulture;

        public LocalizedProperty(PropertyDescriptor descriptor, object owner, Dictionary<string, byte[]> values) {
            Value = ViewModelFactory.Create(new PropertyRecord(descriptor, owner, values));
            // The culture is read right after each descriptor text, so each culture belongs to the
            // text read just before it; swapping these lines would mismatch them.
            using var scope = Localization.EnterAssemblyScope(descriptor.ComponentType.Assembly);
            DisplayName = descriptor.DisplayName;
            DisplayNameCulture = scope.ReadLastReturnedCulture();
            Description = descriptor.Description;
            DescriptionCulture = scope.ReadLastReturnedCulture();
        }

        private sealed record PropertyRecord(PropertyDescriptor Descriptor, object Owner, Dictionary<string, byte[]> Values) : IValueBinding {
            /// <summary>
            /// The property name is captured once and used as the dictionary key for every later
            /// set.
            /// </summary>
            readonly string _name = Descriptor.Name;

            public Type ValueType { get; } = Descriptor.PropertyType;

            Type IValueBinding.BindingType => ValueType;

            public object GetValue() {
                return Descriptor.GetValue(Owner);
            }

            public void SetValue(object value) {
                Descriptor.SetValue(Owner, value);
                // The owner is updated first, then the serialized form overwrites any earlier
                // entry under the same name.
                Values[_name] = JsonPropertySerializers.SerializeProperty(value, Descriptor);
            }
        }
    }
}
