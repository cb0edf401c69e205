/*
 * Lays out visible children back to back along the panel's orientation, cutting each to the space
 * still left, then raises the snap-points-changed event for that axis.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Layout;
using System;

namespace App.Views
{
    internal sealed class SnapStackPanel : StackPanel
    {
        protected override Size ArrangeOverride(Size finalSize)
        {
            var children = Children;
            var horizontal = Orientation == Orientation.Horizontal;
            var rect = new Rect(finalSize);
            // This counts down by each child's size plus spacing and can go negative. The clamp at
            // zero then gives later children no length: with 100 available, spacing 10 and two
            // children wanting 60, the second child gets 30.
            var remaining = horizontal ? finalSize.Width : finalSize.Height;
            var spacing = Spacing;

            for (int i = 0, count = children.Count; i < count; i++)
            {
                var child = children[i];
                if (!child.IsVisible)
                    continue;

                if (horizontal)
                {
                    var width = Math.Max(0, Math.Min(remaining, child.DesiredSize.Width));
                    // The child is stretched across the full cross-axis size, whatever it asked
                    // for.
                    rect = rect.WithWidth(width).WithHeight(finalSize.Height);
                    child.Arrange(rect);
                    var step = width + spacing;
                    rect = rect.WithX(rect.X + step);
                    remaining -= step;
                }
                else
                {
                    var height = Math.Max(0, Math.Min(remaining, child.DesiredSize.Height));
                    rect = rect.WithHeight(height).WithWidth(finalSize.Width);
                    child.Arrange(rect);
                    var step = height + spacing;
                    rect = rect.WithY(rect.Y + step);
                    remaining -= step;
                }
            }

            // This is raised after every arrange pass, whether or not any child moved.
            RaiseEvent(new RoutedEventArgs(Orientation == Orientation.Horizontal
                ? HorizontalSnapPointsChangedEvent
                : VerticalSnapPointsChangedEvent));
            return finalSize;
        }
    }
}
