using Avalonia.Controls;
namespace App.Views2
{
    internal sealed partial class EmptyStateView : UserControl
    {
        /// <summary>
        /// The markup has no content, so this view draws nothing.
        /// </summary>
        public EmptyStateView()
        {
            InitializeComponent();
        }
    }
}
