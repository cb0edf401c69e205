// Stands for Material.Avalonia's assists (Material.Styles.Assists): the attached properties the app sets.
// Fluent templates read none of them; the values are kept for styles and templates that bind them.
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;

namespace Material.Styles.Assists;

public enum ShadowDepth { Depth0, Depth1, Depth2, Depth3, Depth4, Depth5 }

public static class TextFieldAssist
{
    public static readonly AttachedProperty<string?> LabelProperty =
        AvaloniaProperty.RegisterAttached<Control, string?>("Label", typeof(TextFieldAssist));
    public static string? GetLabel(Control c) => c.GetValue(LabelProperty);
    public static void SetLabel(Control c, string? value) => c.SetValue(LabelProperty, value);
}

public static class ComboBoxAssist
{
    public static readonly AttachedProperty<string?> LabelProperty =
        AvaloniaProperty.RegisterAttached<Control, string?>("Label", typeof(ComboBoxAssist));
    public static string? GetLabel(Control c) => c.GetValue(LabelProperty);
    public static void SetLabel(Control c, string? value) => c.SetValue(LabelProperty, value);
}

public static class TabControlAssist
{
    public static readonly AttachedProperty<IBrush?> TabHeaderInactiveBrushProperty =
        AvaloniaProperty.RegisterAttached<Control, IBrush?>("TabHeaderInactiveBrush", typeof(TabControlAssist));
    public static IBrush? GetTabHeaderInactiveBrush(Control c) => c.GetValue(TabHeaderInactiveBrushProperty);
    public static void SetTabHeaderInactiveBrush(Control c, IBrush? value) => c.SetValue(TabHeaderInactiveBrushProperty, value);
}

public static class ShadowAssist
{
    public static readonly AttachedProperty<ShadowDepth> ShadowDepthProperty =
        AvaloniaProperty.RegisterAttached<Control, ShadowDepth>("ShadowDepth", typeof(ShadowAssist));
    public static ShadowDepth GetShadowDepth(Control c) => c.GetValue(ShadowDepthProperty);
    public static void SetShadowDepth(Control c, ShadowDepth value) => c.SetValue(ShadowDepthProperty, value);
}
