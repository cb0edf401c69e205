/*
 * Extends ICommandItems with a second observable collection, holding SelectableItem entries.
 */
using System.Collections.ObjectModel;

namespace PropertyBindings
{
	internal interface IEntryCollectionHost : ICommandItems
	{
		ObservableCollection<SelectableItem> Entries { get; }
	}
}
