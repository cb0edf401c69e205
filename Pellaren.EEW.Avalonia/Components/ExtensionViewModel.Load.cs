using System.Reflection;
using System.Runtime.Loader;
using System.Text;

namespace Components;

partial class ExtensionViewModel {
	/// <summary>
	/// Loads the extension from its folder and checks the versions of the assemblies it references.
	/// True when it was newly loaded; on failure <see cref="Name"/> holds the reason.
	/// </summary>
	public Task<bool> ValidateAsync() => Task.Run(() => {
		if (CurrentExtension != null) return false;
		var extension = EffectiveExtension;
		try {
			var dir = ExtensionManager.GetInstallPath(extension);
			var context = new ExtensionLoadContext(dir);
			var assembly = context.LoadFromAssemblyPath(Path.Combine(dir, extension.AssemblyName + ".dll"));
			List<Exception> exceptions = [];
			var builder = new StringBuilder();
			foreach (var reference in assembly.GetReferencedAssemblies()) {
				Assembly loaded;
				try {
					loaded = context.LoadFromAssemblyName(reference);
				}
				catch (Exception ex) {
					exceptions.Add(ex);
					continue;
				}
				CheckDependencyVersion(exceptions, builder, reference, loaded);
			}
			if (exceptions.Count != 0) throw new AggregateException(exceptions);
			LoadedAssembly = assembly;
			CurrentExtension = extension;
			Label = builder.ToString();
			return true;
		}
		catch (Exception ex) {
			SetName(ex.Message);
			return false;
		}
	});

	/// <summary>Shares the app's assemblies; the rest comes from the extension's folder.</summary>
	sealed class ExtensionLoadContext(string dir) : AssemblyLoadContext {
		protected override Assembly? Load(AssemblyName name) {
			try {
				return Default.LoadFromAssemblyName(name);
			}
			catch (FileNotFoundException) { }
			var path = Path.Combine(dir, name.Name + ".dll");
			return File.Exists(path) ? LoadFromAssemblyPath(path) : null;
		}
	}
}
