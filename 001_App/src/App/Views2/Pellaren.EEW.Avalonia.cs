using Avalonia.Controls;
using Avalonia.Styling;

namespace App.Views2 {
    internal sealed partial class MainView : UserControl {
        public MainView() {
            InitializeComponent();
            // Runs after InitializeComponent, which sets the named SubtitleLabel field; a failed
            // lookup or non-theme resource yields null.
            SubtitleLabel.Theme = this.FindResource(StringLookup.__n50fded39b0bea17991084f06<StringLookup.__n6e1db1a11edcad43cdf0d2b4>.__ncd58b6e57585bc770ad102ec(ChunkGroupA.GroupAChunk3, 1027, 16, 105, -407441807)) as ControlTheme;
        }
    }
}
