using Avalonia.Controls;
namespace App.PropertyViews
{
    internal sealed partial class GridPageView : UserControl
    {
        /// <summary>
        /// LocalizedTextView takes the leftover width; the value column is only as wide as its content.
        /// </summary>
        public GridPageView()
        {
            InitializeComponent();
        }
    }
}
