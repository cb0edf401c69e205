namespace App.PropertyViews;

using System;
using System.Collections.Generic;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using PropertyBindings;

/// <summary>
/// Given a view model, returns the corresponding view if possible.
/// </summary>
internal sealed class ViewLocator : IDataTemplate
{
    /// <summary>
    /// Initializes a new instance of the <see cref="ViewLocator"/> class.
    /// </summary>
    public ViewLocator () { }

    /// <summary>
    /// Factories rather than instances, so each lookup builds a new control.
    /// </summary>
    private static readonly Dictionary<Type, Func<Control>> _viewMap = new()
    {
        [typeof(bool)] = () => new GridPageView(),
        [typeof(CommandViewModel)] = () => new GridPageView(),
    };

    /// <inheritdoc/>
    public Control? Build(object? data)
    {
        return data is not LocalizedProperty vm ? null : BuildView(vm);
    }
    private static Control BuildView (LocalizedProperty vm)
    {
        // The type in ValueType wins over the value's runtime type.
        if (FindView(vm, vm.Value.ValueType) is {} control)
            return control;
        if (FindView(vm, vm.Value.GetType()) is {} runtimeTypeControl)
            return runtimeTypeControl;
        // Used when no type on either chain is mapped.
        var fallbackControl = new LocalizedPropertyView();
        fallbackControl.DataContext = vm;
        return fallbackControl;
    }
    private static Control? FindView(LocalizedProperty vm, Type? type)
    {
        if (type == null)
            return null;
        if (_viewMap.TryGetValue(type, out var ctor))
        {
            var control = ctor();
            control.DataContext = vm;
            return control;
        }
        // Walks up base types, so a derived type gets its nearest mapped ancestor's view; stops
        // once BaseType is null.
        return FindView(vm, type.BaseType);
    }

    /// <inheritdoc/>
    public bool Match(object? data)
    {
        return data is LocalizedProperty;
    }
}
