namespace Pellaren.EEW;

/// <summary>
/// Tag keys with a structural meaning; <see cref="At"/> holds a feature's super-feature.
/// </summary>
public static class SpecialTagTypeKeys {
	public static readonly TagTypeKey At = TagTypeKeys.At;
}
