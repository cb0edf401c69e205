using Pellaren.EEW.Extensions;
using Pellaren.EEW.MapElement;
using Pellaren.EEW.Report;

namespace PackageBrowser {
	/// <summary>The map's root element; extensions and the feature index put their elements in it.</summary>
	sealed class MapElementContext : MapElementBase, IExtensionContext {
		public ICollection<MapFeatureElement> GetMapElements() => Elements;
		public void ReleaseMapElement(MapFeatureElement element) => element.Dispose();
	}
}

namespace Pellaren.EEW.FERegion {
	/// <summary>
	/// Loads the Flinn-Engdahl region tables for the reports. The tables are not part of the program
	/// (see FERegionLongNamer), so there is nothing to read and reports are not named here.
	/// </summary>
	sealed class FERegionLoader : IDisposable {
		public void OnReport(ReportModel report) { }
		public Task DeserializeAll(CancellationToken cancellationToken) => Task.CompletedTask;
		public void Dispose() { }
	}
}
