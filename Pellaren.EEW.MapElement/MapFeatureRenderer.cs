using System;
using System.Threading;

namespace Pellaren.EEW.MapElement {
	/// <summary>
	/// Renderer of a map feature element.
	/// </summary>
	public abstract class MapFeatureRenderer {
		/// <summary>
		/// Unique per instance, assigned with an atomic increment so concurrent construction never
		/// repeats a value.
		/// </summary>
		internal int _id;
		static int _counter;
		/// <summary>
		/// Held weakly so a renderer never keeps its element alive; Element returns null once it is
		/// collected.
		/// </summary>
		readonly WeakReference<MapFeatureElement> m_element;

		protected MapFeatureRenderer(MapFeatureElement element) {
			_id = Interlocked.Increment(ref _counter);
			m_element = new WeakReference<MapFeatureElement>(element);
		}

		/// <summary>
		/// The element that renders by this renderer.
		/// </summary>
		public MapFeatureElement Element {
			get {
				if (m_element.TryGetTarget(out var e)) return e;
				return null;
			}
		}

		/// <summary>
		/// Which layer this renderer belongs to.
		/// </summary>
		public abstract int Layer { get; }

		/// <summary>
		/// Logical z-index in the layer.
		/// </summary>
		/// <remarks>
		/// Must be finite while the reference must be static (unchanging over time).
		/// </remarks>
		public abstract float OrderInLayer { get; }

		/// <summary>
		/// Draws this feature with the specified <paramref name="canvas"/>.
		/// </summary>
		/// <param name="canvas">The canvas to draw with.</param>
		public abstract void Draw(SkiaSharp.SKCanvas canvas, float scale);

		/// <summary>
		/// Whether this renderer is dynamic and should be continuously redrawn.
		/// </summary>
		public virtual bool IsDynamic => false;

		/// <summary>
		/// Updates the renderer based on the current time.
		/// </summary>
		/// <returns>Whether the renderer has updated properties.</returns>
		public virtual bool Tick() => false;
	}

	/// <summary>
	/// Scope of a renderer.
	/// </summary>
	public interface IMapFeatureRendererScope {
		/// <summary>
		/// Each EnterScope is paired with exactly one ExitScope on the same canvas.
		/// </summary>
		void EnterScope(SkiaSharp.SKCanvas canvas);
		void ExitScope(SkiaSharp.SKCanvas canvas);
		/// <summary>
		/// Defaults to matching every renderer.
		/// </summary>
		bool Filter(MapFeatureRenderer renderer) => true;
		bool IsDynamic => false;
		/// <summary>
		/// Updates the renderer scope based on the current time.
		/// </summary>
		/// <returns>Whether the renderer scope has updated properties.</returns>
		bool Tick() => false;
	}
}
