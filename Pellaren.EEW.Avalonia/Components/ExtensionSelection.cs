using Pellaren.EEW.Extensions;

namespace Components {
	/// <summary>
	/// Equality compares all four members, so a toggled copy compares unequal.
	/// </summary>
	internal sealed record ExtensionSelection(ExtensionInfo First, ExtensionInfo Second, string Label, bool Enabled);
}
