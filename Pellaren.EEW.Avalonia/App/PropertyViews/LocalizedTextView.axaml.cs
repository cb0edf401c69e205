/*
 * Loads the control's markup, then gives its subtitle label a control theme found by resource key.
 */
using Avalonia.Controls;
using Avalonia.Styling;

namespace App.PropertyViews {
    internal sealed partial class LocalizedTextView : UserControl {
        public LocalizedTextView() {
            InitializeComponent();
            // Must follow InitializeComponent; a missing or non-theme resource leaves Theme null.
            SubtitleLabel.Theme = this.FindResource(StringLookup.Decoder<StringLookup.DefaultKey>.GetString(ChunkGroupA.GroupAChunk3, 1027, 16, 105, -407441807)) as ControlTheme;
        }
    }
}
