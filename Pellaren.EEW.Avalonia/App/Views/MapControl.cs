/*
 * Draws a map background as an Avalonia control, with web map tiles, an optional hillshade overlay
 * and the selected map element's features, all painted through SkiaSharp. Pointer drags pan the
 * view, a change in spread between several pointers zooms it, and the wheel scales Zoom. When the
 * element or FeatureIndexer changes, the view is marked dirty and Zoom and Pan are refitted at the
 * next draw. Each Render builds a TileDrawOperation whose Draw calls UpdateView, then
 * LoadTileLocators, then paints tiles and features. Tile locators and feature drawing call
 * PostInvalidate, which queues at most one background redraw until Render runs again.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
using System.Threading;
using App.Serialization;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Media;
using Avalonia.Platform;
using Avalonia.Rendering.SceneGraph;
using Avalonia.Skia;
using Avalonia.Threading;
using Pellaren.EEW.MapElement;
using MapTiles;
using PackageBrowser;
using SkiaSharp;
using ConstantData = StringLookup.EncryptedData<StringLookup.Scope>;

namespace App.Views {
	/// <summary>
	/// Displays a background map.
	/// </summary>
	internal sealed partial class MapControl : Control, IDisposable {
		private readonly GlyphRun glyphRun;
		/// <summary>
		/// Set by MarkDirty and consumed once by UpdateView, so a refit happens only on the first
		/// draw after a change.
		/// </summary>
		private bool needsUpdate;
		/// <summary>
		/// A 0/1 flag used with Interlocked: PostInvalidate sets it, and Render clears it.
		/// </summary>
		private int renderPosted;
		private float zoom;
		private Vector2 pan;
		/// <summary>
		/// Holds the last known position of each pressed pointer by id; moves of pointers that are
		/// not in this map are ignored.
		/// </summary>
		private readonly Dictionary<int, Vector2> pointers;
		private TileLocator? mapTiles, hillshadeTiles;
		private MapElementBase? selectedElement;
		public static readonly DirectProperty<MapControl, MapElementBase> SelectedElementProperty;

		public MapControl() {
			pointers = new Dictionary<int, Vector2>();
			FeatureIndexer.Instance.Changed += OnElementChanged;
		}

		/// <inheritdoc />
		public void Dispose() {
			glyphRun?.Dispose();
			mapTiles?.Dispose();
			hillshadeTiles?.Dispose();
			// FeatureIndexer.Instance and the selected element hold this handler, so the handler
			// must be removed here or the control stays reachable.
			FeatureIndexer.Instance.Changed -= OnElementChanged;
			selectedElement?.RemoveChangedHandler(OnElementChanged);
		}

		/// <summary>
		/// The map element that is displayed.
		/// </summary>
		public MapElementBase SelectedElement {
			get {
				return selectedElement;
			}
			set {
				// Moves the change handler to the new element so only the current element triggers
				// redraws; MarkDirty then refits the view to it.
				if (selectedElement is not null) selectedElement.RemoveChangedHandler(OnElementChanged);
				selectedElement = value;
				if (value is not null) value.AddChangedHandler(OnElementChanged);
				MarkDirty();
			}
		}

		void OnElementChanged(object sender, EventArgs e) {
			MarkDirty();
		}

		/// <summary>
		/// Marks the view for refitting and requests a redraw.
		/// </summary>
		public void MarkDirty() {
			needsUpdate = true;
			PostInvalidate();
		}

		/// <summary>
		/// Fits Zoom so the element's AABB fills the view. Example: rect 100x50 in a 200x400 view
		/// gives 100*400 = 40000, which is not below 200*50 = 10000, so Zoom = 100*400/200 = 200.
		/// The longer 400 px side then spans 200 units, so the 200 px side spans exactly the rect's
		/// 100.
		/// </summary>
		private void UpdateView(float width, float height) {
			if (!needsUpdate) return;
			// The flag is cleared before the null check, so a dirty mark made with no element is
			// dropped; assigning SelectedElement later marks the view dirty again.
			needsUpdate = false;
			var element = SelectedElement;
			if (element is null) return;
			element.SetFilterBounds(FeatureIndexer.Instance.First?.Bounds);
			// The cast assumes the selected element is a MapFeatureElement; without an AABB the
			// current view is kept.
			if (((MapFeatureElement)element).AABB is not SKRect rect) return;

			if (rect.Width * height < width * rect.Height)
				Zoom = width < height ? rect.Height : rect.Height * width / height;
			else
				Zoom = width < height ? rect.Width * height / width : rect.Width;
			Zoom *= ConstantData.ReadSingle(ChunkGroupD.GroupDChunk6, 184, 20, -1297178298);
			Pan = new Vector2(rect.MidX, rect.MidY);
			// Zoom is given a stored lower bound after scaling, so very small AABBs do not zoom in
			// without limit.
			if (Zoom < ConstantData.ReadSingle(ChunkGroupD.GroupDChunk6, 188, 147, -1002287587))
				Zoom = ConstantData.ReadSingle(ChunkGroupD.GroupDChunk6, 192, 147, -1002287587);
		}

		/// <inheritdoc/>
		public override void Render(DrawingContext context) {
			// Clearing the flag here lets the next PostInvalidate queue another frame.
			renderPosted = 0;
			context.Custom(new TileDrawOperation(this, new Rect(
				ConstantData.ReadDouble(ChunkGroupD.GroupDChunk6, 200, 127, 325545896),
				ConstantData.ReadDouble(ChunkGroupD.GroupDChunk6, 208, 127, 325545896),
				Bounds.Width,
				Bounds.Height
			), glyphRun));
		}

		private void PostInvalidate() {
			// Exchange returns the previous value, so only the caller that flips 0 to 1 posts;
			// Posting to the UI thread lets this run from any thread.
			if (Interlocked.Exchange(ref renderPosted, 1) == 1) return;
			Dispatcher.UIThread.Post(InvalidateVisual, DispatcherPriority.Background);
		}

		/// <summary>
		/// Each locator is created once, on the first draw. The source is picked from MapTileSource
		/// at creation, so a later change to that setting does not affect locators that already
		/// exist.
		/// </summary>
		private void LoadTileLocators() {
			string cachePath = System.IO.Path.Combine(MainApplication.Instance.Services.CachePath, "Tiles");
			if (mapTiles is null) {
				string source = GeneratorContext.Instance.MapTileSource == TileSourceKind.ArcGis
					? ConstantData.ReadString(ChunkGroupD.GroupDChunk6, 216, 49, 135, 1470091524)
					: ConstantData.ReadString(ChunkGroupD.GroupDChunk6, 265, 104, 3, 1939630623);
				mapTiles = new TileLocator(cachePath, ConstantData.ReadString(ChunkGroupD.GroupDChunk6, 369, 3, 210, 757145448), source);
				mapTiles.SetUpdateCallback(PostInvalidate);
			}
			if (hillshadeTiles is null) {
				string source = GeneratorContext.Instance.MapTileSource == TileSourceKind.ArcGis
					? ConstantData.ReadString(ChunkGroupD.GroupDChunk6, 372, 48, 241, -829684271)
					: ConstantData.ReadString(ChunkGroupD.GroupDChunk6, 420, 107, 242, 1166479637);
				hillshadeTiles = new TileLocator(cachePath, ConstantData.ReadString(ChunkGroupD.GroupDChunk6, 527, 13, 253, -1430055965), source);
				hillshadeTiles.SetUpdateCallback(PostInvalidate);
			}
		}

		/// <summary>
		/// The map extent along the longer side of the view.
		/// </summary>
		public float Zoom {
			get {
				return zoom;
			}
			set {
				zoom = value;
			}
		}
		/// <summary>
		/// The map coordinates of the view center.
		/// </summary>
		public Vector2 Pan {
			get {
				return pan;
			}
			set {
				pan = value;
			}
		}

		/// <inheritdoc/>
		protected override void OnPointerPressed(PointerPressedEventArgs e) {
			base.OnPointerPressed(e);
			pointers[e.Pointer.Id] = ToVector2(e.GetPosition(this));
		}
		/// <inheritdoc/>
		protected override void OnPointerReleased(PointerReleasedEventArgs e) {
			base.OnPointerReleased(e);
			pointers.Remove(e.Pointer.Id);
		}
		/// <inheritdoc/>
		protected override void OnPointerMoved(PointerEventArgs e) {
			base.OnPointerMoved(e);
			int id = e.Pointer.Id;
			if (!pointers.TryGetValue(id, out var lastPos)) return;

			var newPos = ToVector2(e.GetPosition(this));
			var dSum = Vector2.Zero;
			var pSum = Vector2.Zero;
			var pLast = Vector2.Zero;
			foreach (var p in pointers) {
				if (p.Key == id) continue;
				pSum += p.Value;
				pLast += p.Value;
			}

			dSum += newPos - lastPos;
			pSum += newPos;
			pLast += lastPos;
			dSum /= pointers.Count;
			pSum /= pointers.Count;
			pLast /= pointers.Count;
			var dWidth = Bounds.Width > Bounds.Height ? Bounds.Width : Bounds.Height;
			// Zoom divided by the longer side converts pixels into map units; subtracting makes
			// the map follow the pointer.
			Pan = Pan - Zoom / (float)dWidth * dSum;

			var length = ConstantData.ReadSingle(ChunkGroupD.GroupDChunk6, 540, 127, 325545896);
			var lengthLast = ConstantData.ReadSingle(ChunkGroupD.GroupDChunk6, 544, 127, 325545896);
			foreach (var p in pointers) {
				if (p.Key == id) continue;
				length += (p.Value - pSum).Length();
				lengthLast += (p.Value - pLast).Length();
			}
			length += (newPos - pSum).Length();
			lengthLast += (lastPos - pLast).Length();
			// Zoom changes only when both spread sums pass stored thresholds. A single pointer is
			// its own centroid, so it adds no spread.
			if (length > ConstantData.ReadSingle(ChunkGroupD.GroupDChunk6, 548, 127, 325545896)) {
				if (lengthLast > ConstantData.ReadSingle(ChunkGroupD.GroupDChunk6, 552, 127, 325545896)) Zoom /= length / lengthLast;
			}
			InvalidateVisual();
			// The position is stored after use, so the next move measures its delta from here.
			pointers[id] = newPos;
		}
		/// <inheritdoc/>
		protected override void OnPointerWheelChanged(PointerWheelEventArgs e) {
			base.OnPointerWheelChanged(e);
			// Each wheel step multiplies Zoom by a stored base raised to -Delta.Y; steps compose
			// multiplicatively, and opposite signs zoom in opposite directions.
			Zoom *= MathF.Pow(ConstantData.ReadSingle(ChunkGroupD.GroupDChunk6, 556, 54, 1484934685), (float)-e.Delta.Y);
			InvalidateVisual();
		}

		private static Vector2 ToVector2(Point point) {
			return new Vector2((float)point.X, (float)point.Y);
		}

		/// <summary>
		/// Registers SelectedElement as a one-way direct property whose setter goes through
		/// SelectedElement, so change handlers are swapped on bound updates too.
		/// </summary>
		static MapControl() {
			SelectedElementProperty = AvaloniaProperty.RegisterDirect<MapControl, MapElementBase>(
				ConstantData.ReadString(ChunkGroupD.GroupDChunk6, 560, 8, 159, 1229849402),
				o => o.SelectedElement,
				(o, v) => o.SelectedElement = v,
				null,
				BindingMode.OneWay,
				false
			);
		}

		private readonly partial struct TileDrawOperation : ICustomDrawOperation {
			private readonly MapControl owner;
			private readonly Rect bounds;
			private readonly IImmutableGlyphRunReference glyphRun;
			/// <summary>
			/// Source rectangle covering a whole tile image, used when a tile is drawn at its own
			/// level.
			/// </summary>
			private static readonly SKRect tileRect;
			private static readonly SKPaint mapPaint;
			private static readonly SKPaint hillshadePaint;
			private static readonly SKFilterQuality sampling;
			/// <summary>
			/// Three horizontal world offsets; DrawFeatures passes a slice of them to the element's
			/// Draw.
			/// </summary>
			private static readonly int[] worldOffsets;

			public TileDrawOperation(MapControl owner, Rect bounds, GlyphRun glyphRun) {
				this.owner = owner;
				this.bounds = bounds;
				// DrawGlyphRun on ImmediateDrawingContext takes the immutable reference, which
				// Dispose releases.
				this.glyphRun = glyphRun?.TryCreateImmutableGlyphRunReference();
			}

			/// <inheritdoc/>
			public void Dispose() {
				glyphRun?.Dispose();
			}

			/// <inheritdoc/>
			public Rect Bounds {
				get {
					return bounds;
				}
			}

			/// <inheritdoc/>
			public bool Equals(ICustomDrawOperation other) {
				// Returning false means the renderer never treats two operations as equal, so
				// every frame draws again.
				return false;
			}

			/// <inheritdoc/>
			public void Render(ImmediateDrawingContext context) {
				// Without a Skia lease, only the gray glyph run is drawn, if there is one.
				var leaseFeature = context.TryGetFeature<ISkiaSharpApiLeaseFeature>();
				if (leaseFeature is null) {
					if (glyphRun is not null) context.DrawGlyphRun(Brushes.Gray, glyphRun);
					return;
				}
				using var lease = leaseFeature.Lease();
				Draw(lease.SkCanvas);
			}

			/// <inheritdoc/>
			public bool HitTest(Point p) => bounds.Contains(p);

			/// <summary>
			/// Draws in unit world space: the view's longer side spans Zoom units around Pan, and tiles of
			/// the zoom level whose 256 px tiles best fit that scale are drawn, then the features.
			/// </summary>
			private void Draw(SKCanvas canvas) {
				float width = (float)bounds.Width, height = (float)bounds.Height;
				owner.UpdateView(width, height);
				owner.LoadTileLocators();
				float extent = owner.Zoom, longer = MathF.Max(width, height);
				// The negated comparisons also reject NaN, not only zero and negative sizes.
				if (!(extent > 0) || !(longer > 0)) return;
				float scale = longer / extent;
				// Picks the level whose 256 px tiles best match the scale. Example: longer = 1024
				// and extent = 1 give scale 1024 and log2(4) = 2, so z = 2 and n = 4. The result
				// is clamped to levels 0 to 18.
				int z = Math.Clamp((int)MathF.Ceiling(MathF.Log2(scale / 256)), 0, 18), n = 1 << z;
				float halfWidth = width / 2 / scale, halfHeight = height / 2 / scale;
				// Maps a world coordinate in [0,1) to a tile column or row, e.g. 0.6 with n = 4
				// gives 2. Out-of-range values are clamped to the edge tiles, so tiles do not
				// wrap.
				int Clamp(float v) => Math.Clamp((int)MathF.Floor(v * n), 0, n - 1);
				canvas.Save();
				// The transforms apply in reverse order, so the world point Pan lands at the view
				// centre with scale pixels per unit.
				canvas.Translate(width / 2, height / 2);
				canvas.Scale(scale);
				canvas.Translate(-owner.Pan.X, -owner.Pan.Y);
				DrawMapTiles(canvas, z, Clamp(owner.Pan.X - halfWidth), Clamp(owner.Pan.X + halfWidth), Clamp(owner.Pan.Y - halfHeight), Clamp(owner.Pan.Y + halfHeight));
				DrawFeatures(canvas, extent, scale);
				canvas.Restore();
			}

			private void DrawMapTiles(SKCanvas canvas, int z, int minX, int maxX, int minY, int maxY) {
				var from = new TileIndex(minX, minY, z);
				var to = new TileIndex(maxX, maxY, z);
				// After the range is requested, every tile the locator currently holds is drawn,
				// and each is placed by its own level.
				owner.mapTiles.Request(from, to);
				var tiles = owner.mapTiles.GetTiles();
				lock (tiles) {
					foreach (var tile in owner.mapTiles.GetTiles()) {
						if (tile.GetContent()?.Image is not SKImage image) continue;
						int x = tile.GetIndex().GetX();
						int y = tile.GetIndex().GetY();
						// A tile at level z spans x/2^z to (x+1)/2^z in world units, e.g. x = 3
						// and z = 2 cover 0.75 to 1.0.
						float scale = 1 << tile.GetIndex().GetZ();
						canvas.DrawImage(image, tileRect, GetDestinationRect(x, y, scale), mapPaint);
					}
				}
				// Hillshade is drawn after the base tiles, so it lies on top of them.
				if (GeneratorContext.Instance.IsHillshadeLayerEnabled)
					DrawHillshadeTiles(canvas, z, minX, maxX, minY, maxY, from, to);
			}

			private void DrawHillshadeTiles(SKCanvas canvas, int z, int minX, int maxX, int minY, int maxY, TileIndex from, TileIndex to) {
				byte opacity = GeneratorContext.Instance.HillshadeLayerOpacity;
				// The lighting filter multiplies by a gray of the opacity value and adds a gray of
				// a table-derived value minus that opacity.
				using var filter = SKColorFilter.CreateLighting(ToColor(opacity), ToColor((byte)(ResourceValues.TableValue812 + ResourceValues.TableValue816 - opacity)));
				hillshadePaint.ColorFilter = filter;
				owner.hillshadeTiles.Request(from, to);
				var tiles = owner.hillshadeTiles.GetTiles();
				lock (tiles) {
					for (int y = minY; y <= maxY; y++) {
						for (int x = minX; x <= maxX; x++) {
							// The tile found may come from a coarser level; depth counts how many
							// levels it lies above z.
							var tile = owner.hillshadeTiles.Find(new TileIndex(x, y, z), true);
							if (tile is not { } found) continue;
							if (found.GetContent()?.Image is not SKImage image) continue;
							int depth = z - found.GetIndex().GetZ();
							// Tiles more levels above z than GetSourceRect's bit count are
							// skipped, which keeps its shift amount non-negative.
							if (depth > ResourceValues.TableValue776 * -990390008) continue;
							float scale = 1 << z;
							canvas.DrawImage(image, GetSourceRect(x, y, depth), GetDestinationRect(x, y, scale), hillshadePaint);
						}
					}
				}
			}

			/// <summary>
			/// Selects the part of a coarser tile's image that covers tile (x,y) at the finer
			/// level. Example: with depth 1, count is 2 and x = 5 gives x % 2 = 1, which is the
			/// right half. The full image range is 2^bits.
			/// </summary>
			private static SKRect GetSourceRect(int x, int y, int depth) {
				int count = 1 << depth;
				int bits = ResourceValues.TableValue776 * -990390008;
				return new SKRect(
					(x % count) << (bits - depth),
					(y % count) << (bits - depth),
					(x % count + 1) << (bits - depth),
					(y % count + 1) << (bits - depth)
				);
			}

			private static SKRect GetDestinationRect(int x, int y, float scale) {
				return new SKRect(x / scale, y / scale, (x + 1) / scale, (y + 1) / scale);
			}

			private void DrawFeatures(SKCanvas canvas, float extent, float scale) {
				var element = owner.SelectedElement;
				if (element is null) return;
				// The feature level is the integer log2 of a stored constant divided by the
				// current scale, so zooming in lowers it.
				int level = BitOperations.Log2((ulong)(ConstantData.ReadSingle(ChunkGroupD.GroupDChunk6, 644, 183, 1726443432) / scale));
				var result = FeatureIndexer.Instance.First;
				if (result is null) {
					element.SetMinLevel(0);
					element.SetMaxLevel(ResourceValues.TableValue804 + ResourceValues.TableValue808);
				}
				else {
					int start = 0, end = 0;
					// Walks the sorted indices, skipping unavailable levels. Each available index
					// ends a band that starts just after the previous one, and the walk stops at
					// the first index at or above level. Example: indices 3, 7 and 12 with level 5
					// give min 4 and max 7. If no level is available, end stays 0 and the full
					// range is used.
					foreach (int index in result.SortedIndices) {
						if (!MapElementBase.IsLevelAvailable(index)) continue;
						start = end + 1;
						end = index;
						if (index >= level) break;
					}
					element.SetMinLevel(start);
					element.SetMaxLevel(end > 0 ? end : ResourceValues.TableValue804 + ResourceValues.TableValue808);
				}

				// first and last pick the slice worldOffsets[first..last). Each is set by
				// comparing one horizontal edge of the view, Pan.X plus or minus extent over a
				// stored divisor, with a stored bound.
				int first = owner.Pan.X - extent / ConstantData.ReadSingle(ChunkGroupD.GroupDChunk6, 648, 63, -748195928) < ConstantData.ReadSingle(ChunkGroupD.GroupDChunk6, 652, 127, 325545896) ? 0 : 1;
				int last = owner.Pan.X + extent / ConstantData.ReadSingle(ChunkGroupD.GroupDChunk6, 656, 63, -748195928) <= ConstantData.ReadSingle(ChunkGroupD.GroupDChunk6, 660, 183, 1726443432)
					? Lookups.Numbers.Resolve(ResourceValues.TableValue736, 569877532)
					: 3;
				// A true result from the element's Draw asks for another frame.
				if (element.Draw(canvas, scale, worldOffsets.AsSpan(first, last - first)))
					owner.PostInvalidate();
			}

			static TileDrawOperation() {
				tileRect = new SKRect(
					ConstantData.ReadSingle(ChunkGroupD.GroupDChunk6, 664, 127, 325545896),
					ConstantData.ReadSingle(ChunkGroupD.GroupDChunk6, 668, 127, 325545896),
					ConstantData.ReadSingle(ChunkGroupD.GroupDChunk6, 672, 139, -2098761816),
					ConstantData.ReadSingle(ChunkGroupD.GroupDChunk6, 676, 139, -2098761816)
				);
				mapPaint = new SKPaint { FilterQuality = SKFilterQuality.Low };
				hillshadePaint = new SKPaint { BlendMode = (SKBlendMode)(ResourceValues.TableValue860 * -938990952), IsAntialias = true, FilterQuality = SKFilterQuality.Low };
				sampling = SKFilterQuality.Low;
				var offsets = new int[3];
				offsets[0] = ResourceValues.TableValue680 * 1437151205;
				offsets[Lookups.Numbers.Resolve(ResourceValues.TableValue736, 569877532)] = 1;
				worldOffsets = offsets;
			}

			/// <summary>
			/// Builds an opaque gray with all three channels set to value.
			/// </summary>
			internal static SKColor ToColor(byte value) {
				return new SKColor(value, value, value);
			}
		}
	}
}
