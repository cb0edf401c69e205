using System;
using System.IO;

namespace Platform
{
	/// <summary>
	/// Folders in this user's profile, as the OS names them: data in the (roaming) application data folder,
	/// cache and logs in the local one, temporary files in the temp folder.
	/// </summary>
	abstract class PlatformEnvironment
	{
		private const string AppFolder = "PellarenEEW";

		protected string RootPath { get; } = AppContext.BaseDirectory;
		protected string DefaultBasePath { get; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), AppFolder);
		protected string DefaultCachePath { get { return Path.Combine(DefaultBasePath, "Cache"); } }
		protected string DefaultLogPath { get { return Path.Combine(DefaultBasePath, "Logs"); } }
		protected string DefaultTempPath { get; } = Path.Combine(Path.GetTempPath(), AppFolder);
		protected string DefaultDataPath { get; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.Create), AppFolder);
	}
}
