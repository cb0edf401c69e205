/*
 * Maps each tile index to a download URI, built from the URL template, and to a cache path under
 * the layer's folder, for the base tile cache to use.
 */
using MapTiles;
using System;
using System.IO;
using System.Globalization;

namespace App.Views
{
	internal sealed partial class TileLocator : MapTiles.TileCache<ImageFileTileLoader>
	{
		private readonly string _cacheRoot, _layerName, _urlTemplate;

		public TileLocator(string cacheRoot, string layerName, string urlTemplate)
		{
			_cacheRoot = cacheRoot;
			_layerName = layerName;
			_urlTemplate = urlTemplate;
		}

		protected override ImageFileTileLoader CreateTile(TileIndex tile)
		{
			// The template's placeholders {0}, {1} and {2} receive x, y and z in that order, so
			// x=3, y=5, z=4 fills "{2}/{0}/{1}" as "4/3/5".
			return new ImageFileTileLoader(tile, new Uri(string.Format(CultureInfo.InvariantCulture, _urlTemplate, tile.GetX(), tile.GetY(), tile.GetZ())));
		}

		protected override string ComposeTilePath(TileIndex tile)
		{
			string root = _cacheRoot;
			string name = _layerName;
			// Gives layer/z/x/y with no file extension.
			return Path.Combine(root, $"{name}{"/"}{tile.GetZ()}{"/"}{tile.GetX()}{"/"}{tile.GetY()}");
		}
	}
}
