/*
 * A text block whose font family is picked by FallbackTypefaces from its culture and its font
 * style, weight and stretch. A property change raises a flag. The next measure pass then resolves
 * the family before the base measure runs. The block's own text layout then passes that family and
 * Culture into the run properties.
 */
using App.Serialization;
using Avalonia;
using Avalonia.Media.TextFormatting;
using Pellaren.EEW;
using System.Globalization;

namespace App.Views {
    internal sealed class InfoLabel : Avalonia.Controls.TextBlock {
        /// <summary>
        /// Starts false, so no lookup runs until a matching property changes, and is cleared once
        /// the family is resolved.
        /// </summary>
        bool fontInvalid;
        public static readonly StyledProperty<CultureInfo> CultureProperty = AvaloniaProperty.Register<InfoLabel, CultureInfo>(__Strings.Resource_3);
        public CultureInfo Culture { get => GetValue(CultureProperty); set => SetValue(CultureProperty, value); }
        protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs e) {
            base.OnPropertyChanged(e);
            var name = e.Property.Name;
            // Compared by name against four names from __Strings; any match defers the lookup to
            // the next measure.
            if (name == __Strings.Resource_4 || name == __Strings.Resource_5 || name == __Strings.Resource_6 || name == __Strings.Resource_7)
                fontInvalid = true;
        }
        protected override global::Avalonia.Size MeasureOverride(global::Avalonia.Size availableSize) {
            if (fontInvalid) {
                // When Culture is unset, the shared current UI culture picks the fallback.
                var culture = Culture ?? SharedCultures.CurrentUICulture;
                var typeface = FallbackTypefaces.FindTypeface(new(culture, FontStyle, FontWeight, FontStretch));
                FontFamily = typeface.FontFamily;
                fontInvalid = false;
            }
            return base.MeasureOverride(availableSize);
        }
        protected override TextLayout CreateTextLayout(string text) {
            var runProperties = new GenericTextRunProperties(new global::Avalonia.Media.Typeface(FontFamily, FontStyle, FontWeight, FontStretch), FontFeatures, FontSize, TextDecorations, Foreground, null, global::Avalonia.Media.BaselineAlignment.Baseline, Culture);
            var flowDirection = FlowDirection;
            // Until measure is valid, text is laid out left-aligned whatever TextAlignment says.
            var textAlignment = IsMeasureValid ? TextAlignment :
                global::Avalonia.Media.TextAlignment.Left;
            var paragraphProperties = new GenericTextParagraphProperties(flowDirection, textAlignment, true, false, runProperties, TextWrapping, LineHeight, __Strings.Resource_8, LetterSpacing);
            ITextSource textSource;
            // Without inline runs, null text lays out as an empty string in the single run style.
            if (_textRuns is null) {
                var plainText = text ?? string.Empty;
                textSource = new SimpleTextSource(plainText, runProperties);
            }
            else {
                textSource = new InlinesTextSource(this._textRuns, null);
            }
            // The layout is bounded by the size taken from the current constraint.
            Avalonia.Size maxSize = GetMaxSizeFromConstraint();
            return new TextLayout(textSource, paragraphProperties, TextTrimming, maxSize.Width, maxSize.Height, MaxLines);
        }
    }
}
