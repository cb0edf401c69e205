/*
 * Copies a directory's files into a destination it creates. When recursive is set, it repeats the
 * copy for each subdirectory into a folder of the same name.
 */
using System.IO;

namespace App.Serialization {
	internal static class DirectoryCopier {
		public static void CopyDirectoryRecursive(string sourceDir, string destinationDir, bool recursive) {
			var dir = new DirectoryInfo(sourceDir);
			if (!dir.Exists)
				throw new DirectoryNotFoundException("<unreadable>" + dir.FullName + "<unreadable>");
			Directory.CreateDirectory(destinationDir);
			foreach (FileInfo file in dir.GetFiles()) {
				string targetFilePath = Path.Combine(destinationDir, file.Name);
				// CopyTo without overwrite throws if a file of that name already exists in the
				// destination.
				file.CopyTo(targetFilePath);
			}
			if (!recursive) return;
			foreach (DirectoryInfo subDir in dir.GetDirectories()) {
				string newDestinationDir = Path.Combine(destinationDir, subDir.Name);
				CopyDirectoryRecursive(subDir.FullName, newDestinationDir, true);
			}
		}
	}
}
