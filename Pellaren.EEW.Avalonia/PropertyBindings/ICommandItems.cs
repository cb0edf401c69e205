/*
 * Pairs an observable collection of ValueViewModel items with a relay command for the implementer
 * to expose.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.Input;

namespace PropertyBindings
{
	internal interface ICommandItems
	{
		ObservableCollection<ValueViewModel> Items { get; }
		IRelayCommand Command { get; }
	}
}
