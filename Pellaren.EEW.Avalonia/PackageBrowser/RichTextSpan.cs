/*
 * Builds the styled text of a report property for display. The constructor fills the prefix, text,
 * culture and both colours from the property, and leaves the suffix empty. On first read, Inlines
 * runs ParseInlines once and keeps the resulting Run list; later reads return that same list.
 * CloneWithoutInlines gives a copy whose list is built again from its own fields.
 */
using App.Serialization;
using Avalonia.Controls.Documents;
using Avalonia.Media;
using Pellaren.EEW;
using Pellaren.EEW.Report;
using System.Globalization;

namespace PackageBrowser {
	internal sealed class RichTextSpan {
		/// <summary>
		/// A formatted property shows its name and text; a raw one its key and value. The colours
		/// follow the property's severity.
		/// </summary>
		public RichTextSpan(ReportProperty property) {
			// Tagged properties already carry display strings. Other properties get the tag key
			// through ToString and the tag value converted in the property's culture.
			if (property is TaggedProperty tagged) {
				_Prefix = tagged.Key;
				_Text = tagged.Value;
			}
			else {
				_Prefix = property.Tag.Key.ToString();
				_Text = System.Convert.ToString(property.Tag.Value, property.Culture);
			}
			_Culture = property.Culture;
			// The third colour of the scheme is not used here, and the other two are rebuilt as
			// Avalonia colours from their channel values.
			var (fill, text, _) = GeneratorContext.Instance.SubColorScheme.GetColors(property.Severity);
			_AccentColor = Color.FromArgb(fill.A, fill.R, fill.G, fill.B);
			_TextColor = Color.FromArgb(text.A, text.R, text.G, text.B);
		}

		private string _Prefix;
		public string Prefix {
			get {
				return _Prefix;
			}
			set {
				_Prefix = value;
			}
		}
		private string _Suffix = "";
		public string Suffix {
			get {
				return _Suffix;
			}
			set {
				_Suffix = value;
			}
		}
		private string _Text;
		public string Text {
			get {
				return _Text;
			}
			set {
				_Text = value;
			}
		}
		private Color? _AccentColor = Colors.DimGray;
		public Color? AccentColor {
			get {
				return _AccentColor;
			}
			set {
				_AccentColor = value;
			}
		}
		private Color? _TextColor = Colors.White;
		public Color? TextColor {
			get {
				return _TextColor;
			}
			set {
				_TextColor = value;
			}
		}
		private CultureInfo _Culture;
		public CultureInfo Culture {
			get {
				return _Culture;
			}
			set {
				_Culture = value;
			}
		}
		private InlineCollection _Inlines;
		public InlineCollection Inlines {
			get {
				return _Inlines ??= ParseInlines();
			}
		}
		/// <summary>
		/// Example: prefix "Depth", suffix "km", text "10" gives the runs "Depth", " (", "km", ")",
		/// "10". With no prefix, the same input gives "km", "10".
		/// </summary>
		private InlineCollection ParseInlines() {
			var inlines = new InlineCollection();
			if (!string.IsNullOrEmpty(Prefix)) inlines.Add(new Run(Prefix));
			if (!string.IsNullOrEmpty(Suffix)) {
				if (inlines.Count > 0) inlines.Add(new Run(" ("));
				inlines.Add(new Run(Suffix));
			}
			if (string.IsNullOrEmpty(Text)) return inlines;
			// Only closes a bracket when one was opened (prefix, " (" and suffix came before).
			if (inlines.Count > 2) inlines.Add(new Run(")"));
			inlines.Add(new Run(Text));
			return inlines;
		}

		public RichTextSpan CloneWithoutInlines() {
			// The copy is shallow, so the culture object is shared with the original.
			var obj = (RichTextSpan)MemberwiseClone();
			obj._Inlines = null;
			return obj;
		}
	}
}
