using System.Collections.Generic;
using Avalonia.Media;

namespace App.Serialization {
	/// Provides cached font fallback matching.
	public static class FallbackTypefaces {
		static readonly Dictionary<FontKey, Typeface> cache = new();
		/// <summary>
		/// Matches a font with the specified criteria.
		/// </summary>
		/// <param name="key">The match criteria.</param>
		/// <returns>A <see cref="Typeface"/> that best match the criteria.</returns>
		public static Typeface FindTypeface(FontKey key) {
			// The result is cached even when it is Typeface.Default, so matching runs only once
			// per key.
			if (!cache.TryGetValue(key, out var value))
				cache.Add(key, value = MatchTypeface(key));
			return value;
		}
		static Typeface MatchTypeface(FontKey key) {
			var (cul, sty, wei, stc) = key;
			var cands = new HashSet<Typeface>();
			var cRunes = cul.NativeName.EnumerateRunes();
			foreach (var cRune in cRunes) {
				if (FallbackFontManager.Instance.TryMatchCharacter(cRune.Value, sty, wei, stc, cul, out var tf))
					cands.Add(tf);
			}
			var minMsCount = int.MaxValue;
			Typeface? bestCand = null;
			foreach (var tf in cands) {
				var msCount = 0;
				cRunes = cul.NativeName.EnumerateRunes();
				foreach (var cRune in cRunes) {
					if (tf.GlyphTypeface.GetGlyph((uint)cRune.Value) == 0)
						msCount++;
				}
				// A font that covers every rune wins at once. The set's enumeration order decides
				// between several such fonts.
				if (msCount == 0) return tf;
				else if (msCount < minMsCount) {
					minMsCount = msCount;
					bestCand = tf;
				}
			}
			// An empty native name yields no candidates, so this returns the default.
			return bestCand ?? Typeface.Default;
		}
	}
}
