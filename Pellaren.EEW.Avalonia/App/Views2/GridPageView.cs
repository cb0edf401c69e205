using Avalonia.Controls;
namespace App.Views2
{
    internal sealed partial class GridPageView : UserControl
    {
        /// <summary>
        /// MainView takes the leftover width; the Section column is only as wide as its content.
        /// </summary>
        public GridPageView()
        {
            InitializeComponent();
        }
    }
}
