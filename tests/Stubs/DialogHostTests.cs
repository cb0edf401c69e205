using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Threading;
using DialogHostAvalonia;
using Xunit;

namespace Pellaren.EEW.Tests.Stubs;

public class DialogHostTests
{
    [AvaloniaFact]
    public async Task Close_with_result_hides_the_dialog_and_returns_the_result_to_the_caller()
    {
        var host = new DialogHost { Identifier = "test", Content = new TextBlock() };
        var window = new Window { Styles = { new DialogHostStyles() }, Content = host };
        window.Show();
        var dialog = new TextBlock { Text = "dialog" };
        object? seen = null;

        var result = DialogHost.Show(dialog, "test", (_, e) => seen = e.Parameter);
        Dispatcher.UIThread.RunJobs();
        Assert.Same(window, TopLevel.GetTopLevel(dialog));
        Assert.False(result.IsCompleted);

        DialogHost.Close("test", 42);
        Assert.Equal(42, await result);
        Assert.Equal(42, seen);
        Assert.False(host.IsOpen);
        Assert.Null(dialog.Parent);
    }
}
