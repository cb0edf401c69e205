using Generators;
using Pellaren.EEW;
using Pellaren.EEW.TTS;
using ReportCore;

namespace Registries;

/// <summary>Where the collectors put source workers and speech generators: the report engine.</summary>
public sealed class ComponentRegistry(ReportGenerator host) {
	public void Add(ISourceWorker worker) => host.Add(worker);
	/// <summary>Stops the worker; with <paramref name="remove"/> it also leaves the list.</summary>
	public void Remove(ISourceWorker worker, bool remove) => host.Stop(worker, remove);
	public GeneratorRegistry<Type, IGenerator<TTSEntry>, TTSEntry> GetGenerators() => host.GetSpeechRegistry();
}

public sealed class ComponentStore {
	public static ComponentStore Instance { get; } = new();
	/// <summary>Null until the app has started its report engine.</summary>
	public ComponentRegistry? Registry { get; set; }
}
