// Stands for Avalonia.Win32, the Windows windowing backend the program chooses. On this OS UseWin32 hands
// windowing to Avalonia.X11.
namespace Avalonia;

public static class Win32ApplicationExtensions
{
    public static AppBuilder UseWin32(this AppBuilder builder) => builder.UseX11();
}
