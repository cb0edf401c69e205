using Pellaren.EEW.Extensions;

namespace Components {
	/// <summary>
	/// Equality compares all four members, so copies that differ only in IsTemporary compare unequal.
	/// </summary>
	internal sealed record ExtensionSelection(ExtensionInfo Current, ExtensionInfo Imported, string FolderPath, bool IsTemporary);
}
