/*
 * Lists the map tile sources, each tagged with a LocalizableDisplayName under the MapTileSource
 * path.
 */
using Pellaren.EEW.ComponentModel;

namespace App.Serialization
{
	internal enum TileSourceKind
	{
		[LocalizableDisplayName("ArcGIS", "", Path = new string[] { "MapTileSource" })]
		ArcGis = 0,
		[LocalizableDisplayName("FANStudio", "", Path = new string[] { "MapTileSource" })]
		FanStudio = 1,
	}
}
