using Avalonia.Controls;

namespace App.Views {
    internal sealed partial class MainView2 : UserControl {
        /// <summary>
        /// Initializes a new instance of the <see cref="App.Views.MainView2"/> class.
        /// </summary>
        public MainView2() {
            // Loads the markup; its bindings resolve at runtime against the DataContext.
            InitializeComponent();
        }
    }
}
