using Avalonia.Controls;

namespace App.Views {
    internal sealed partial class BuilderListView : UserControl {
        /// <summary>
        /// Initializes a new instance of the <see cref="App.Views.BuilderListView"/> class.
        /// </summary>
        public BuilderListView() {
            // Loads the markup; its bindings resolve at runtime against the DataContext.
            InitializeComponent();
        }
    }
}
