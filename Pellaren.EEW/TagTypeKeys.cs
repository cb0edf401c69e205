namespace Pellaren.EEW;

/// <summary>
/// Well-known tag keys; each key's text is its member name.
/// </summary>
public static class TagTypeKeys {
	public static readonly TagTypeKey Description = "Description", HypocenterDepth = "HypocenterDepth",
		IntensityCSIS = "IntensityCSIS", IntensityCWASIS = "IntensityCWASIS", IntensityJMA = "IntensityJMA",
		IntensityJMALPGM = "IntensityJMALPGM", IntensityMMI = "IntensityMMI", Magnitude = "Magnitude",
		Report = "Report", Time = "Time", TsunamiHeight = "TsunamiHeight", Includes = "Includes", Is = "Is",
		Name = "Name", At = "At", Subject = "Subject", Severity = "Severity", Comment = "Comment";
}
