using System;

namespace Pellaren.EEW.MapElement {
	/// <summary>
	/// Functions that may be useful for map element authors.
	/// </summary>
	public static class MapHelpers {
		/// <summary>
		/// Unions two rectangles horizontally in a <c>[0, 1)</c> looped space.
		/// </summary>
		public static SkiaSharp.SKRect UnionAABBs(SkiaSharp.SKRect a, SkiaSharp.SKRect b) {
			// Midpoints half a unit or more apart mean the boxes lie closer across the wrap line.
			// Example: a at 0.9 to 1.0 shifts to -0.1 to 0.0, and its union with b at 0.0 to 0.1
			// is -0.1 to 0.1.
			if (MathF.Abs(a.MidX - b.MidX) >= 0.5f) {
				// Loop around
				if (a.MidX > b.MidX) a.Offset(-1f, 0f);
				else b.Offset(-1f, 0f);
			}
			return SkiaSharp.SKRect.Union(a, b);
		}
	}
}
