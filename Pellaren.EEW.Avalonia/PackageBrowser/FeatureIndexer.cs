/*
 * Keeps an ordered list of result sets and gives each report item one map element, shared by every
 * set that lists it and reference-counted so the element is added to the extension context's
 * collection once and released when the last set drops it. AddNode, RemoveNode and node change
 * events all lock the node list, rebuild the touched set's layer indices and bounds, then
 * recompute which items draw with a translucent overlay. The constructor sets the instance that
 * Instance returns, so it must run before Instance is read.
 */
using App.Serialization;
using Pellaren.EEW;
using Pellaren.EEW.MapElement;
using System;
using System.Collections.Generic;

namespace PackageBrowser {
	sealed class FeatureIndexer {
		public static FeatureIndexer Instance { get => s_instance ?? throw new InvalidOperationException("MapPackageProvider is not initialized"); }
		public IReadOnlyList<ResultSet> Nodes { get => m_nodes; }
		public ResultSet? First {
			get {
				if (m_nodes.Count <= 0) return null;
				var node = m_nodes[0];
				// A head with zero or positive Order means there is no leader, so this yields
				// null.
				return node.Order < 0 ? node : null;
			}
		}
		public event EventHandler? Changed;

		private static FeatureIndexer? s_instance;
		private readonly List<ResultSet> m_nodes = [];
		private readonly Dictionary<ReportItemViewModel, FeatureEntry> m_entries = [];
		private readonly Pellaren.EEW.Extensions.IExtensionContext m_extensionCtx;

		public FeatureIndexer(Pellaren.EEW.Extensions.IExtensionContext ctx) {
			s_instance = this;
			m_extensionCtx = ctx;
		}

		public void AddNode(ResultSet node) {
			lock (m_nodes) {
				int i = m_nodes.BinarySearch(node, ResultSetComparer.Instance);
				// A miss gives the complement of the insertion point; a hit inserts at the
				// matching index, so equal orders may coexist.
				if (i < 0) i = ~i;
				m_nodes.Insert(i, node);
				UpdateFeatures(node);
				UpdateScopes();
				node.Changed += OnNodeChanged;
				// Only a change at index 0 is announced, since First reads nothing else.
				if (i == 0) Changed?.Invoke(this, EventArgs.Empty);
			}
		}

		public void RemoveNode(ResultSet node) {
			lock (m_nodes) {
				int i = m_nodes.IndexOf(node);
				if (i == -1) return;
				m_nodes.RemoveAt(i);
				InvalidateFeatures(node.Items);
				UpdateScopes();
				node.Changed -= OnNodeChanged;
				if (i == 0) Changed?.Invoke(this, EventArgs.Empty);
			}
		}

		private void OnNodeChanged(object sender, IEnumerable<ReportItemViewModel>? oldValue, IEnumerable<ReportItemViewModel>? newValue) {
			var node = (ResultSet)sender;
			lock (m_nodes) {
				UpdateFeatures(node);
				// New items are counted before old ones are released, so an item in both keeps its
				// use count above zero and its element is not released and rebuilt.
				InvalidateFeatures(oldValue);
				UpdateScopes();
			}
		}

		private void UpdateFeatures(ResultSet node) {
			var items = node.Items;
			if (items == null) return;
			// Indices and bounds are rebuilt from scratch, and every listed item adds one use, so
			// a duplicate item counts twice.
			node.SortedIndices.Clear();
			node.Bounds = null;
			foreach (var item in items) {
				if (!m_entries.TryGetValue(item, out var entry)) {
					var culture = SharedCultures.CurrentUICulture;
					var feature = item.feature;
					if (feature == null) continue;
					var element = MapFeatureTypeConverter.Instance.ConvertToMapFeature(feature, ref culture);
					if (element == null) continue;
					m_extensionCtx.GetMapElements().Add(element);
					m_entries.Add(item, entry = new FeatureEntry(element));
				}
				node.SortedIndices.UnionWith(entry.Layers);
				var aabb = entry.Feature.AABB;
				if (aabb != null) {
					// For example, boxes from x 0 to 2 and x 1 to 5 merge into x 0 to 5.
					node.Bounds = node.Bounds == null ? aabb.Value : MapHelpers.UnionAABBs(node.Bounds.Value, aabb.Value);
				}
				entry.UseCount++;
			}
		}

		private void InvalidateFeatures(IEnumerable<ReportItemViewModel>? keys) {
			if (keys == null) return;
			foreach (var key in keys) {
				if (!m_entries.TryGetValue(key, out var value)) continue;
				// The element is dropped only when its count reaches zero.
				if (--value.UseCount > 0) continue;
				m_entries.Remove(key);
				var element = value.Feature;
				m_extensionCtx.GetMapElements().Remove(element);
				m_extensionCtx.ReleaseMapElement(element);
			}
		}

		private void UpdateScopes() {
			if (m_nodes.Count == 0) return;
			bool noLeader = m_nodes[0].Order >= 0;
			// Index 0 is visited last, so an item in both the head and another set ends up hidden.
			for (int i = m_nodes.Count - 1; i >= 0; i--) {
				var items = m_nodes[i].Items;
				if (items == null) continue;
				foreach (var item in items) {
					if (!m_entries.TryGetValue(item, out var entry)) continue;
					entry.Scope.Hidden = i == 0 || noLeader;
				}
			}
		}

		private sealed record FeatureEntry {
			public MapFeatureElement Feature { get; }
			public LayerScope Scope { get; }
			public int UseCount { get; set; }
			public SortedSet<int> Layers { get; } = new();

			public FeatureEntry(MapFeatureElement feature) {
				Feature = feature;
				Scope = new LayerScope();
				feature.Scopes.Add(Scope);
				FindLayerIndices(feature);
			}

			private void FindLayerIndices(MapFeatureElement feature) {
				foreach (var renderer in feature.Renderers) {
					// The arithmetic shift keeps a negative layer negative, and the range check
					// drops it.
					var layer = renderer.Layer >> 27;
					if (layer >= 0 && layer < ResourceValues.TableValue896) Layers.Add(layer);
				}
				if (feature is MapFeatureGroupElement feature1) {
					foreach (var child in feature1.Children) {
						if (child == null) continue;
						// Group children are walked recursively so their renderer layers count
						// too.
						FindLayerIndices(child);
					}
				}
			}
		}

		private sealed class LayerScope : IMapFeatureRendererScope {
			public bool Hidden { get; set; }
			private static readonly SkiaSharp.SKPaint s_scopePaint = new() { Color = SkiaSharp.SKColors.White.WithAlpha(64) };
			int m_saveCount;

			public void EnterScope(SkiaSharp.SKCanvas canvas) {
				if (Hidden) return;
				// Content drawn until ExitScope is composited at alpha 64 of 255; Hidden must not
				// change in between or save and restore stop pairing.
				m_saveCount = canvas.SaveLayer(s_scopePaint);
			}

			public void ExitScope(SkiaSharp.SKCanvas canvas) {
				if (Hidden) return;
				canvas.RestoreToCount(m_saveCount);
			}
		}
	}
}
