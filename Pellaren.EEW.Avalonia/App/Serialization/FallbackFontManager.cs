/*
 * Wraps another IFontManagerImpl and passes every call on to it, except GetDefaultFontFamilyName.
 * That method picks the font family whose glyphs cover the most characters of the current UI
 * culture's native name. The constructor stores each new instance in a static field, which the
 * Instance property reads.
 */
using Avalonia.Media;
using Avalonia.Platform;
using Pellaren.EEW;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Text;

namespace App.Serialization
{
	internal sealed class FallbackFontManager : IFontManagerImpl
	{
		private static FallbackFontManager Current;
		private readonly IFontManagerImpl Inner;
		public static FallbackFontManager Instance
		{
			get
			{
				// This throws until the constructor has run at least once. Each later construction
				// replaces the stored instance.
				FallbackFontManager b = Current;
				if (b == null)
				{
					throw new InvalidOperationException("This property must not be accessed because the font manager has been instantiated.");
				}
				return b;
			}
		}
		public FallbackFontManager(IFontManagerImpl fontManager)
		{
			Current = this;
			this.Inner = fontManager;
		}
		public string GetDefaultFontFamilyName()
		{
			CultureInfo currentUICulture = SharedCultures.CurrentUICulture;
			HashSet<Typeface> hashSet = new HashSet<Typeface>();
			// For each rune, the inner manager is asked for a typeface that can render it. The set
			// drops repeated typefaces, so each one is scored only once.
			foreach (Rune rune in currentUICulture.NativeName.EnumerateRunes())
			{
				if (this.TryMatchCharacter(rune.Value, FontStyle.Normal, FontWeight.Normal, FontStretch.Normal, currentUICulture, out Typeface typeface))
				{
					hashSet.Add(typeface);
				}
			}
			int bestCount = 0;
			string bestFamily = null;
			foreach (Typeface candidate in hashSet)
			{
				string familyName = candidate.FontFamily.Name;
				// For example, if the native name has 7 runes, a family with glyphs for 7 beats
				// one with 5. The comparison is strict, so ties keep the family seen first and a
				// family covering none is never picked.
				if (this.TryCreateGlyphTypeface(familyName, FontStyle.Normal, FontWeight.Normal, FontStretch.Normal, out IGlyphTypeface glyphTypeface))
				{
					// The glyph typeface is disposed after counting; only the family name outlives
					// the loop.
					using (glyphTypeface)
					{
						int count = 0;
						foreach (Rune rune in currentUICulture.NativeName.EnumerateRunes())
						{
							if (glyphTypeface.GetGlyph((uint)rune.Value) != 0)
							{
								count++;
							}
						}
						if (count > bestCount)
						{
							bestCount = count;
							bestFamily = familyName;
						}
					}
				}
			}
			// If no candidate covered any rune, the inner manager's default name is returned.
			return bestFamily ?? this.Inner.GetDefaultFontFamilyName();
		}
		public string[] GetInstalledFontFamilyNames(bool checkForUpdates = false)
		{
			return this.Inner.GetInstalledFontFamilyNames(checkForUpdates);
		}
		public bool TryCreateGlyphTypeface(string familyName, FontStyle style, FontWeight weight, FontStretch stretch, [NotNullWhen(true)] out IGlyphTypeface glyphTypeface)
		{
			return this.Inner.TryCreateGlyphTypeface(familyName, style, weight, stretch, out glyphTypeface);
		}
		public bool TryCreateGlyphTypeface(Stream stream, FontSimulations fontSimulations, [NotNullWhen(true)] out IGlyphTypeface glyphTypeface)
		{
			return this.Inner.TryCreateGlyphTypeface(stream, fontSimulations, out glyphTypeface);
		}
		public bool TryMatchCharacter(int codepoint, FontStyle fontStyle, FontWeight fontWeight, FontStretch fontStretch, CultureInfo culture, out Typeface typeface)
		{
			return this.Inner.TryMatchCharacter(codepoint, fontStyle, fontWeight, fontStretch, culture, out typeface);
		}
	}
}
