using System.Collections.ObjectModel;
using Pellaren.EEW.Features;
using SkiaSharp;

namespace Pellaren.EEW.MapElement;

/// <summary>
/// The root element the map draws: it holds the shown elements and draws their renderers by layer,
/// entering each element's scopes around them.
/// </summary>
public class MapElementBase : MapFeatureGroupElement {
	/// <summary>A renderer's level is its <see cref="MapFeatureRenderer.Layer"/> shifted right by this.</summary>
	public const int LevelShift = 27;

	readonly ElementCollection _elements;
	SKRect? _filterBounds;
	int _minLevel = int.MinValue, _maxLevel = int.MaxValue;
	event EventHandler? Changed;

	public MapElementBase() : base(new Feature(null)) => _elements = new(this);

	/// <summary>The shown elements; adding one makes this its parent.</summary>
	public Collection<MapFeatureElement> Elements => _elements;

	/// <inheritdoc/>
	public override IReadOnlyCollection<MapFeatureElement> Children => _elements;

	/// <inheritdoc/>
	public override IEnumerable<MapFeatureRenderer> Renderers => [];

	/// <summary>The filter bounds when set, else the union of the elements' boxes.</summary>
	public override SKRect? AABB => _filterBounds ?? base.AABB;

	public void AddChangedHandler(EventHandler handler) => Changed += handler;
	public void RemoveChangedHandler(EventHandler handler) => Changed -= handler;
	public void SetFilterBounds(SKRect? bounds) => _filterBounds = bounds;
	public void SetMinLevel(int level) => _minLevel = level;
	public void SetMaxLevel(int level) => _maxLevel = level;

	/// <summary>Whether renderers can have this level (a non-negative <see cref="MapFeatureRenderer.Layer"/> gives 0 to 15).</summary>
	public static bool IsLevelAvailable(int level) => level is >= 0 and <= int.MaxValue >> LevelShift;

	/// <summary>
	/// Draws the renderers whose level lies between the min and max level, once per world offset.
	/// </summary>
	/// <returns>Whether another frame is needed (something dynamic or updated).</returns>
	public bool Draw(SKCanvas canvas, float scale, Span<int> worldOffsets) {
		var renderers = new List<MapFeatureRenderer>();
		bool more = false;
		lock (_elements) Collect(this, renderers, ref more);
		renderers.Sort((a, b) => a.Layer != b.Layer ? a.Layer.CompareTo(b.Layer) : a.OrderInLayer != b.OrderInLayer ? a.OrderInLayer.CompareTo(b.OrderInLayer) : a._id.CompareTo(b._id));
		foreach (int offset in worldOffsets) {
			canvas.Save();
			canvas.Translate(offset, 0);
			CompositeMapFeatureRendererScope? scope = null;
			foreach (var renderer in renderers) {
				var s = renderer.Element?.CompositeScope;
				if (s != scope) scope?.ExitScope(canvas);
				scope = s;
				if (s != null) more |= s.EnterScope(canvas, renderer);
				renderer.Draw(canvas, scale);
			}
			scope?.ExitScope(canvas);
			canvas.Restore();
		}
		return more;
	}

	void Collect(MapFeatureElement element, List<MapFeatureRenderer> renderers, ref bool more) {
		foreach (var scope in element.RendererScopes.Concat(element.Scopes)) more |= scope.Tick();
		foreach (var renderer in element.Renderers) {
			int level = renderer.Layer >> LevelShift;
			if (level < _minLevel || level > _maxLevel) continue;
			more |= renderer.Tick() | renderer.IsDynamic;
			renderers.Add(renderer);
		}
		if (element is MapFeatureGroupElement group) {
			foreach (var child in group.Children) {
				if (child != null) Collect(child, renderers, ref more);
			}
		}
	}

	sealed class ElementCollection(MapElementBase owner) : Collection<MapFeatureElement> {
		protected override void InsertItem(int index, MapFeatureElement item) {
			lock (this) {
				item.Parent = owner;
				base.InsertItem(index, item);
				item.Init();
			}
			owner.Changed?.Invoke(owner, EventArgs.Empty);
		}

		protected override void SetItem(int index, MapFeatureElement item) {
			RemoveItem(index);
			InsertItem(index, item);
		}

		protected override void RemoveItem(int index) {
			lock (this) {
				this[index].Parent = null;
				base.RemoveItem(index);
			}
			owner.Changed?.Invoke(owner, EventArgs.Empty);
		}

		protected override void ClearItems() {
			while (Count > 0) RemoveItem(Count - 1);
		}
	}
}
