// Stands for Material.Avalonia's theme keys (Material.Styles.Themes): the two theme variants the app keys its
// resources by, and the layout units of the Material 8-pixel grid.
using Avalonia.Styling;

namespace Material.Styles.Themes;

public static class Theme
{
    public static readonly ThemeVariant MaterialLight = new("MaterialLight", ThemeVariant.Light);
    public static readonly ThemeVariant MaterialDark = new("MaterialDark", ThemeVariant.Dark);
}

public static class MaterialThemeBase
{
    public const float Unit2 = 16, Unit4 = 32;
}
