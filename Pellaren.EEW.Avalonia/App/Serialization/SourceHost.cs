namespace App.Serialization {
	/// <summary>The app's source workers, for the sources page.</summary>
	internal sealed class SourceHost {
		public static SourceHost Current { get; } = new();
		/// <summary>Null until the app has started its report engine.</summary>
		public ReportCore.ReportGenerator? Workers => MainApplication.Instance.ReportHost;
	}
}
