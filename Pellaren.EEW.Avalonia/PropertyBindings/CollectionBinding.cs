/*
 * Wraps a bound enumerable so each item gets its own child view model that reads and writes that
 * item's slot in the shared ItemValues list. Execute then builds a new collection of
 * CollectionType from the children's current values and assigns it to Value before running the
 * base command.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace PropertyBindings {
	class CollectionBinding<T> : CommandViewModel {
		public CollectionBinding(IValueBinding binding, Type type) : base(binding, type) {
			var list = Value as System.Collections.Generic.IEnumerable<T>;
			if (list != null)
			foreach (var i in list) {
				ItemValues.Add(i);
				// Children.Count is read before this Add, so each ItemReference indexes the entry
				// just added to ItemValues.
				Children.Add(ViewModelFactory.Create(
					new ItemReference(ItemValues, Children.Count, typeof(T))
				));
			}
		}

		public override void Execute() {
			if (CollectionType.IsAssignableTo(typeof(ICollection<T>))) {
				try {
					// This needs a parameterless constructor; if there is none,
					// MissingMethodException is caught and Value keeps its old collection.
					var list = (ICollection<T>)Activator.CreateInstance(CollectionType);
					// A read-only instance is still assigned to Value, just without any items.
					if (!list.IsReadOnly)
						foreach (ValueViewModel itemViewModel in Children)
							list.Add((T)itemViewModel.Value);
					Value = list;
				}
				catch (MissingMethodException) { }
			}
			base.Execute();
		}

		/// <summary>
		/// Each reference stores a position rather than the item, so SetValue replaces that entry
		/// in the shared list.
		/// </summary>
		private sealed record ItemReference(ObservableCollection<object> Collection, int Index, Type ItemType) : IValueBinding {
			public Type BindingType => ItemType;

			public object GetValue() {
				return Collection[Index];
			}

			public void SetValue(object value) {
				Collection[Index] = value;
			}
		}
	}
}
