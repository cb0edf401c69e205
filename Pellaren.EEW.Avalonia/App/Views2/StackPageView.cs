using Avalonia.Controls;
namespace App.Views2
{
    internal sealed partial class StackPageView : UserControl
    {
        /// <summary>
        /// MainView sits above Section, and the stack measures both with unbounded height.
        /// </summary>
        public StackPageView()
        {
            InitializeComponent();
        }
    }
}
