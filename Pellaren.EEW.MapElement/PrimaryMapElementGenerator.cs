using System.Globalization;
using Pellaren.EEW.Features;
using SkiaSharp;

namespace Pellaren.EEW.MapElement;

/// <summary>
/// Makes a marker of a feature located at a point (its own or its super-feature's <see cref="Geometry"/>).
/// </summary>
public sealed class PrimaryMapElementGenerator : IMapElementGenerator {
	public MapFeatureElement? Generate(MapElementConverter converter, object value, ref CultureInfo culture) =>
		value is Feature f && f.GetFeatureOfRepresentation(out Geometry g) != null ? new PointElement(f, g) : null;

	sealed class PointElement : MapFeatureElement {
		readonly SKPoint _point;
		readonly MapFeatureRenderer[] _renderers;

		public PointElement(Feature feature, Geometry g) : base(feature) {
			// Web Mercator in the [0, 1) world square, north up.
			double lat = Math.Clamp(g.Latitude, -85.0511, 85.0511) * Math.PI / 180;
			_point = new((float)((g.Longitude + 180) / 360), (float)((1 - Math.Asinh(Math.Tan(lat)) / Math.PI) / 2));
			_renderers = [new MarkerRenderer(this)];
		}

		public override SKRect? AABB => new SKRect(_point.X, _point.Y, _point.X, _point.Y);
		public override IEnumerable<MapFeatureRenderer> Renderers => _renderers;

		sealed class MarkerRenderer(PointElement element) : MapFeatureRenderer(element) {
			static readonly SKPaint s_paint = new() { Color = SKColors.Red, IsAntialias = true };
			public override int Layer => 0;
			public override float OrderInLayer => 0;

			/// <summary>The marker's radius is the hit-test tolerance of <see cref="MapFeatureElement.HitTest"/>.</summary>
			public override void Draw(SKCanvas canvas, float scale) => canvas.DrawCircle(element._point, scale * 0.004f, s_paint);
		}
	}
}
