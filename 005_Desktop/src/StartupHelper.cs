using Avalonia;

namespace Desktop
{
	public static class StartupHelper
	{
		public static void StartDesktop(AppBuilder builder, string[] args)
		{
			// Blocks until the main window closes; null leaves the shutdown mode unset.
			ClassicDesktopStyleApplicationLifetimeExtensions.StartWithClassicDesktopLifetime(builder, args, null);
		}
	}
}
