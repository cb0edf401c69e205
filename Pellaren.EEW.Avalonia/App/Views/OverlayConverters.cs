/*
 * Value converters for overlay bindings: they turn a bool or a null check into a column width, an
 * enum value into a FieldOption for its declaring field, a string into top corner rounding, a
 * color plus an alpha parameter into a new color, and a nullable color into a solid brush.
 */
using Avalonia;
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Interactivity;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.Metadata;
using Pellaren.Common.Compat;
using PropertyBindings;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace App.Views;
internal static class OverlayConverters
{
    private static readonly Avalonia.Controls.GridLength DefaultWidth = new(0);
    /// <summary>
    /// The converter parameter supplies the width: true returns it and false returns a zero width.
    /// </summary>
    public static readonly IValueConverter BoolToLengthConverter = new FuncValueConverter<bool, Avalonia.Controls.GridLength, Avalonia.Controls.GridLength>((x, arg)
        => x ? arg : DefaultWidth);
    public static readonly IValueConverter NullToLengthConverter = new FuncValueConverter<object, Avalonia.Controls.GridLength, Avalonia.Controls.GridLength>((x, arg)
        => x == null ? DefaultWidth : arg);
    public static readonly IValueConverter EnumToFieldConverter = new FuncValueConverter<Enum?, FieldOption?>(x =>
    {
        // Searches the enum's public static fields for one whose value equals x. A value matching
        // no declared member, such as a combination of flags, gives null.
        var field = x == null ? null : x.GetType().GetFields(BindingFlags.Static | BindingFlags.Public).FirstOrDefault(f => x.Equals(f.GetValue(null)));
        if (field == null) return null;
        return new FieldOption(field);
    });
    public static readonly IValueConverter StringToCornerRadiusConverter = new FuncValueConverter<string?, CornerRadius>(x =>
    {
        // An empty or null string rounds the two top corners; any other string rounds only the
        // top-left corner.
        if (string.IsNullOrEmpty(x)) return new(999999, 999999, 0, 0);
        else return new(999999, 0, 0, 0);
    });
    /// <summary>
    /// The parameter replaces only the alpha: an arg of 128 on opaque red gives (128, 255, 0, 0).
    /// </summary>
    public static readonly IValueConverter ColorAlphaConverter = new FuncValueConverter<Color, byte, Color>((color, arg) =>
        new(arg, color.R, color.G, color.B));
    public static readonly IValueConverter NullableColorToBrushConverter = new FuncValueConverter<Color?, object>(color =>
    {
        // UnsetValue makes the binding act as if no value were produced, so the target keeps its
        // default.
        if (color == null) return AvaloniaProperty.UnsetValue;
        return new ImmutableSolidColorBrush(color.GetValueOrDefault(), 1);
    });
}
