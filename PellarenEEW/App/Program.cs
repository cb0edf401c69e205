/*
 * Entry point that launches the Avalonia desktop app, configured for Win32 with this environment.
 */
using Avalonia;

namespace App
{
	sealed class Program
	{
		[global::System.STAThreadAttribute()]
		private static void Main(string[] args)
		{
			// Startup runs before the launcher.
			Init.Startup.Run();
			Desktop.DesktopLauncher.Run(BuildAvaloniaApp(), args);
		}
		private static AppBuilder BuildAvaloniaApp()
		{
			return Desktop.DesktopLauncher.Configure(new AppEnvironment()).UseWin32();
		}
	}
}
