using Avalonia;
using App.Serialization;

namespace Desktop
{
	public static class DesktopLauncher
	{
		public static void Run(AppBuilder builder, string[] args)
		{
			// Blocks until the main window closes; null leaves the shutdown mode unset.
			ClassicDesktopStyleApplicationLifetimeExtensions.StartWithClassicDesktopLifetime(builder, args, null);
		}

		// The builder has no windowing backend yet; the program head adds its own.
		public static AppBuilder Configure(ILocalizationInfo env)
		{
			return AppBuilder.Configure(() => new MainApplication(env)).UseSkia().UseFallbackFontManager().LogToTrace();
		}
	}
}
