using Avalonia.Controls;
namespace App.PropertyViews
{
    internal sealed partial class LocalizedPropertyView : UserControl
    {
        /// <summary>
        /// LocalizedTextView sits above the value, and the stack measures both with unbounded height.
        /// </summary>
        public LocalizedPropertyView()
        {
            InitializeComponent();
        }
    }
}
