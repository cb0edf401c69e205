/*
 * Edits a collection-valued setting through a dialog. CreateFor reads the binding's type, chooses
 * the concrete collection type to create and a generic editor subclass, then builds it by
 * reflection. Command creates one RelayCommand on first use and calls Execute, which closes the
 * dialog. Children holds the element view models and ItemValues holds the element values.
 */
using App.Serialization;
using CommunityToolkit.Mvvm.Input;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace PropertyBindings {
	internal class CommandViewModel : ValueViewModel, ICommandItems {
		public Type CollectionType {
			get { return _CollectionType; }
		}
		private readonly Type _CollectionType;

		public ObservableCollection<object> ItemValues {
			get { return _ItemValues; }
		}
		readonly ObservableCollection<object> _ItemValues = new();

		public ObservableCollection<ValueViewModel> Children {
			get { return _Children; }
		}
		ObservableCollection<ValueViewModel> ICommandItems.Items => Children;
		readonly ObservableCollection<ValueViewModel> _Children = new();

		public CommandViewModel(IValueBinding binding, Type valueType) : base(binding) {
			_CollectionType = valueType;
		}

		private RelayCommand _Command;
		public IRelayCommand Command {
			get { return _Command ??= new RelayCommand(Execute); }
		}

		public virtual void Execute() {
			DialogHostService.CloseDialog();
		}

		/// <summary>
		/// Creates the <see cref="CommandViewModel"/> for the specified binding.
		/// </summary>
		/// <param name="binding">The binding of the value to edit.</param>
		/// <returns>The created <see cref="CommandViewModel"/>.</returns>
		public static CommandViewModel CreateFor(IValueBinding binding) {
			Type bindingType = binding.BindingType;
			Type collectionType = null;
			// An interface cannot be instantiated, so only a concrete binding type is kept as the
			// collection type; for interfaces a default is picked below.
			if (!bindingType.IsInterface) collectionType = bindingType;
			Type elementType;
			Type modelType;
			// ISet is checked before IReadOnlySet and then IEnumerable, so a set is handled as a
			// set even though it is also enumerable.
			Type setType = TypeGenericExtensions.ImplementsGenericType(bindingType, typeof(ISet<>));
			if (setType != null) {
				elementType = setType.GetGenericArguments()[0];
				collectionType ??= typeof(HashSet<>).MakeGenericType(elementType);
				// Example: ISet<DayOfWeek> gets HashSet<DayOfWeek> and
				// StaticFieldCollection<DayOfWeek>, because the element is an enum.
				modelType = elementType.IsEnum ? typeof(StaticFieldCollection<>) : typeof(CollectionBinding<>);
			}
			else {
				Type readOnlySetType = TypeGenericExtensions.ImplementsGenericType(bindingType, typeof(IReadOnlySet<>));
				if (readOnlySetType != null) {
					elementType = readOnlySetType.GetGenericArguments()[0];
					collectionType ??= typeof(HashSet<>).MakeGenericType(elementType);
					modelType = elementType.IsEnum ? typeof(StaticFieldCollection<>) : typeof(CollectionBinding<>);
				}
				else {
					Type enumerableType = TypeGenericExtensions.ImplementsGenericType(bindingType, typeof(IEnumerable<>));
					if (enumerableType == null) {
						// A type that is not a generic enumerable gets the base editor, with
						// Collection<object> when the binding type is an interface.
						return new CommandViewModel(binding, collectionType ?? typeof(Collection<object>));
					}
					elementType = enumerableType.GetGenericArguments()[0];
					// An IList<int> binding, for example, gets Collection<int> and an
					// CollectionBinding<int> editor.
					collectionType ??= typeof(Collection<>).MakeGenericType(elementType);
					modelType = typeof(CollectionBinding<>);
				}
			}
			// The chosen generic type needs a constructor taking the binding and the collection
			// type, and must derive from CommandViewModel for the cast to succeed.
			return (CommandViewModel)Activator.CreateInstance(modelType.MakeGenericType(elementType), binding, collectionType);
		}
	}
}
