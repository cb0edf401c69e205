/*
 * Lists the browsable public static fields of T as selectable entries. An entry starts selected
 * when an existing FieldSelector child already holds that field's value and has a selected option.
 * Execute then rebuilds the children from the selected entries before running the base behaviour.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;

namespace PropertyBindings {
    internal sealed class StaticFieldCollection<T> : CollectionBinding<T>, IEntryCollectionHost, ICommandItems {
        public ObservableCollection<SelectableItem> Entries { get; }

        public StaticFieldCollection(IValueBinding binding, Type rawType) : base(binding, rawType) {
            Entries = new ObservableCollection<SelectableItem>();

            var fields = typeof(T).GetFields(BindingFlags.Static | BindingFlags.Public);
            foreach (var field in fields) {
                if (!field.IsBrowsable()) continue;
                var value = field.GetValue(null);
                // More than one child with an equal value makes SingleOrDefault throw.
                var selector = Children.SingleOrDefault(child => value.Equals(child.Value)) as FieldSelector;
                if (selector != null) {
                    // The existing option is reused so its current state carries over into the
                    // list.
                    var option = selector.SelectedOption;
                    if (option != null) {
                        Entries.Add(new SelectableItem(option, true));
                        continue;
                    }
                }
                Entries.Add(new SelectableItem(new FieldOption(field), false));
            }
        }

        public override void Execute() {
            // Clearing first makes the children match exactly the selected entries, in entry
            // order.
            Children.Clear();
            foreach (var item in Entries) {
                if (item.IsSelected) Children.Add(new FieldSelector(item.Accessor));
            }
            // The base logic runs only after the children have been rebuilt.
            base.Execute();
        }
    }
}
