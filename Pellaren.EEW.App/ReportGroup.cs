namespace Pellaren.EEW.App;

/// <summary>The reports of one event, as the app groups them (the app's ReportCore.ReportTrackerCollection).</summary>
public abstract class ReportGroup { }
