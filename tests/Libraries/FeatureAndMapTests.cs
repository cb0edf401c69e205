/*
 * Tests feature lookups and map drawing from the outside. A Feature is asked for a typed
 * representation, which it may find on the feature its At tag points to, and for typed tag values.
 * Bounding-box unions are checked where one box sits past the 0–1 edge. A one-point group is
 * converted, placed and drawn onto a bitmap. The order in which renderer scopes are entered and
 * left is recorded in a log. Each test builds its own objects, so the tests share no state.
 */
using System.Globalization;
using Pellaren.EEW.Features;
using Pellaren.EEW.MapElement;
using SkiaSharp;
using Xunit;

namespace Pellaren.EEW.Tests.Libraries;

public class FeatureAndMapTests {
	[Fact]
	public void FeatureFindsRepresentationAndValues() {
		var point = new Geometry(139.7, 35.7);
		var parent = new Feature(point);
		// The child's own representation is a string. At links it to the parent. Includes holds
		// the parent twice plus a string.
		var child = new Feature("text") { [TagTypeKeys.At] = parent, [TagTypeKeys.Name] = "Tokyo", [TagTypeKeys.Includes] = new object[] { parent, "x", parent } };

		// Asking for a Geometry is expected to go past the child's string representation to the
		// parent reached through At, and to return that parent.
		Assert.Same(parent, child.GetFeatureOfRepresentation(out Geometry g));
		Assert.Same(point, g);
		Assert.Same(child, child.GetFeatureOfRepresentation(out string s));
		Assert.Equal("text", s);
		Assert.Null(child.GetFeatureOfRepresentation(out int _));
		Assert.True(child.TryGetValue(TagTypeKeys.Name, out string? name) && name == "Tokyo");
		Assert.False(child.TryGetValue(TagTypeKeys.Name, out int _));
		// A count of 2 from three items shows that non-Feature entries are skipped and the
		// repeated parent is kept twice.
		Assert.Equal(2, child.GetValues<Feature>(TagTypeKeys.Includes).Count());
		Assert.Empty(child.GetValues<Feature>(TagTypeKeys.Subject));
	}

	/// <summary>
	/// In the first row, the plain union would span 0 to 1. Moving a left by 1 gives -0.1..0.0, and
	/// its union with b is the expected -0.1..0.1. In the second row, a moved by 1 gives
	/// -0.6..-0.05. In the third row, nothing crosses the edge and the plain union is kept.
	/// </summary>
	[Theory]
	[InlineData(0.9f, 1.0f, 0.0f, 0.1f, -0.1f, 0.1f)]
	[InlineData(0.4f, 0.95f, 0.0f, 0.1f, -0.6f, 0.1f)]
	[InlineData(0.2f, 0.3f, 0.4f, 0.5f, 0.2f, 0.5f)]
	public void UnionOfWrappedBounds(float aLeft, float aRight, float bLeft, float bRight, float left, float right) {
		var a = new SKRect(aLeft, 0, aRight, 1);
		var b = new SKRect(bLeft, 0, bRight, 1);
		// Both argument orders are checked, so the result must not depend on which box comes
		// first.
		foreach (var u in new[] { MapHelpers.UnionAABBs(a, b), MapHelpers.UnionAABBs(b, a) }) {
			Assert.Equal(left, u.Left, 5);
			Assert.Equal(right, u.Right, 5);
		}
	}

	[Fact]
	public void PointFeatureIsDrawnAsMarker() {
		IMapElementGenerator[] generators = [new PrimaryMapElementGenerator(), new SecondaryMapElementGenerator()];
		var converter = new MapElementConverter(null, generators);
		var culture = CultureInfo.InvariantCulture;
		var group = new Feature(null) { [TagTypeKeys.Includes] = new[] { new Feature(new Geometry(0, 0)) } };
		var root = new MapElementBase();
		root.Elements.Add(converter.Convert(group, ref culture)!);
		// A zero-size box at 0.5,0.5 shows that the point at 0,0 is placed at the centre of the
		// unit square.
		Assert.Equal(new SKRect(0.5f, 0.5f, 0.5f, 0.5f), root.AABB);

		using var bitmap = new SKBitmap(100, 100);
		using var canvas = new SKCanvas(bitmap);
		canvas.Clear(SKColors.White);
		// With a scale of 100, the unit square fills the 100×100 bitmap, so map point 0.5 lands on
		// pixel 50.
		canvas.Scale(100);
		Assert.False(root.Draw(canvas, 5, [0]));
		Assert.Equal(SKColors.Red, bitmap.GetPixel(50, 50));
		// The marker covers the centre pixel but not the one 10 pixels to its right.
		Assert.Equal(SKColors.White, bitmap.GetPixel(60, 50));
	}

	[Fact]
	public void ScopesEnterAndExitAroundRenderers() {
		var log = new List<string>();
		var root = new MapElementBase();
		root.Scopes.Add(new Scope("P", log, _ => true, dynamic: true));
		// This builds three renderers, on layers 1, 2 and 2.
		var element = new Element(log, 1, 2, 2);
		element.Scopes.Add(new Scope("X", log, r => r.Layer == 1, dynamic: false));
		root.Elements.Add(element);

		Assert.True(root.Draw(new SKNoDrawCanvas(1, 1), 1, [0]));
		// P is entered and left around the layer-1 renderer, with X inside it. P is entered again
		// for the two layer-2 renderers, and X's filter keeps X out of that pass.
		Assert.Equal("+P +X L1 -X -P +P L2 L2 -P", string.Join(" ", log));
	}

	/// <summary>
	/// Logs "+name" on enter and "-name" on exit, so the order of scope calls can be read back as
	/// one string.
	/// </summary>
	sealed class Scope(string name, List<string> log, Func<MapFeatureRenderer, bool> filter, bool dynamic) : IMapFeatureRendererScope {
		public void EnterScope(SKCanvas canvas) => log.Add("+" + name);
		public void ExitScope(SKCanvas canvas) => log.Add("-" + name);
		public bool Filter(MapFeatureRenderer renderer) => filter(renderer);
		public bool IsDynamic => dynamic;
	}

	/// <summary>
	/// An element with no bounding box that has one logging renderer per layer argument.
	/// </summary>
	sealed class Element : MapFeatureElement {
		readonly MapFeatureRenderer[] _renderers;
		public Element(List<string> log, params int[] layers) : base(new Feature(null)) =>
			_renderers = [.. layers.Select(l => new Renderer(this, l, log))];
		public override SKRect? AABB => null;
		public override IEnumerable<MapFeatureRenderer> Renderers => _renderers;
	}

	sealed class Renderer(MapFeatureElement element, int layer, List<string> log) : MapFeatureRenderer(element) {
		public override int Layer => layer;
		public override float OrderInLayer => 0;
		public override void Draw(SKCanvas canvas, float scale) => log.Add("L" + layer);
	}
}
