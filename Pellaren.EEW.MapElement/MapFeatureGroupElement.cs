using Pellaren.EEW.Features;
using System.Collections.Generic;

namespace Pellaren.EEW.MapElement {
    /// <summary>
    /// An element in the map composed of a feature or a group of elements.
    /// </summary>
    /// <remarks>
    /// A map element is assumed been initialized when being instantiated,
    /// so it always has a unique parent.
    /// </remarks>
	public abstract class MapFeatureGroupElement : MapFeatureElement {
		/// <summary>
		/// The children elements of this element.
		/// </summary>
		public abstract IReadOnlyCollection<MapFeatureElement> Children { get; }

		protected MapFeatureGroupElement(Feature feature) : base(feature) {}

		/// <summary>
		/// Setting a non-null parent links every child to this group; setting null detaches the
		/// whole subtree.
		/// </summary>
		public override MapFeatureElement Parent {
			get => base.Parent;
			internal set {
				base.Parent = value;
				var selfOrNull = value != null ? this : null;
				foreach (var child in Children) {
					if (child == null) continue;
					child.Parent = selfOrNull;
				}
			}
		}

		/// <summary>
		/// Null when no child has a box; otherwise the union of all child boxes across the
		/// horizontal wrap line.
		/// </summary>
		public override SkiaSharp.SKRect? AABB {
			get {
				SkiaSharp.SKRect? ans = default;
				foreach (var child in Children) {
					if (child == null) continue;
					if (child.AABB is not SkiaSharp.SKRect value) continue;
					ans = ans == null ? value : MapHelpers.UnionAABBs((SkiaSharp.SKRect)ans, value);
				}
				return ans;
			}
		}

		/// <summary>
		/// Children initialise after this element's own Init.
		/// </summary>
		internal protected override void Init() {
			base.Init();
			foreach (var child in Children) {
				if (child == null) continue;
				child.Init();
			}
		}

		/// <inheritdoc/>
		protected override void Dispose(bool disposing) {
			base.Dispose(disposing);
			// Children are disposed only from explicit disposal, not from a finalizer path.
			if (disposing) {
				foreach (var child in Children) {
					if (child == null) continue;
					child.Dispose();
				}
			}
		}
	}
}
