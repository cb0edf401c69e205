/*
 * Holds Avalonia controls, adding no behavior of its own.
 */
using Avalonia.Controls;
using System.Collections.ObjectModel;

namespace App.Views
{
    internal sealed class ControlCollection : Collection<Control>
    {
    }
}
