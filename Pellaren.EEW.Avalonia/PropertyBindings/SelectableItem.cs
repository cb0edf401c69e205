/*
 * A selectable entry that wraps a field option and an observable selection flag. Its accessor
 * exposes the option's value as a read-only binding.
 */
using System;
using CommunityToolkit.Mvvm.ComponentModel;
using PackageBrowser;

namespace PropertyBindings {
    internal sealed partial class SelectableItem : ViewModelBase {
        public FieldOption Info { get; }

        public IValueBinding Accessor { get; }

        [ObservableProperty]
        bool _isSelected;

        public SelectableItem(FieldOption info, bool isSelected) {
            Info = info;
            Accessor = new SelectableItemAccessor(this);
            // Writing the backing field directly sets the starting state without raising a change
            // notification.
            _isSelected = isSelected;
        }

        private sealed record SelectableItemAccessor(SelectableItem Item) : IValueBinding {
            /// <summary>
            /// The type is taken once from the runtime type of the option's value, so that value
            /// must be non-null.
            /// </summary>
            public Type ValueType { get; } = Item.Info.Value.GetType();

            Type IValueBinding.BindingType => ValueType;

            public object GetValue() {
                return Item.Info.Value;
            }

            public void SetValue(object value) {
                throw new NotSupportedException();
            }
        }
    }
}
