using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Markup.Xaml;
using PackageBrowser;
using System;
#pragma warning disable CA1061
#pragma warning disable IDE1006

namespace App.Views;

/// <inheritdoc cref="PagesView"/>
internal sealed partial class PagesView : UserControl
{
    /// <summary>
    /// Defines the <see cref = "SelectedPage" /> property.
    /// </summary>
    public static readonly DirectProperty<PagesView, ReportCardViewModel> SelectedPageProperty = AvaloniaProperty.RegisterDirect<PagesView, ReportCardViewModel>(nameof(SelectedPage), (PagesView o) => o.SelectedPage, delegate(PagesView o, ReportCardViewModel v)
    {
        // SelectedPage has no backing field and reads and writes Host.SelectedReport, so this setter
        // goes through HostModel and needs a Host DataContext.
        o.SelectedPage = v;
    }, default, BindingMode.TwoWay, enableDataValidation: true);

    private Host host;

    /// <summary>
    /// Caches the DataContext cast to Host on first access; a later DataContext change is not seen,
    /// so the property keeps using the first Host.
    /// </summary>
    private Host HostModel
    {
        get
        {
            Host result;
            if (host == null)
            {
                // Throws rather than caching null, so an access before DataContext is set fails
                // every time instead of returning a stale value.
                if (DataContext == null)
                    throw new InvalidOperationException(StringLookup.Decrypt(ChunkGroupD.GroupDChunk7, 1704, 16, 69, 566294896));
                host = (Host)DataContext;
                result = host;
            }
            else
                result = host;
            return result;
        }
    }

    /// <summary>
    /// <see href = "https://docs.avaloniaui.net/docs/data-binding/#binding-to-view-models"/>
    /// </summary>
    public ReportCardViewModel SelectedPage
    {
        get
        {
            return HostModel.SelectedReport;
        }
        set
        {
            HostModel.SelectedReport = value;
        }
    }

    /// <summary>
    /// Initializes a new instance of the <see cref = "PagesView"/> class.
    /// </summary>
    public PagesView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Both list boxes share this handler; selection only opens a page when a PageHost ancestor
    /// exists, and a null selection does nothing.
    /// </summary>
    private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (SelectedPage != null)
        {
            PageHost pageHost = Avalonia.VisualTree.VisualExtensions.FindAncestorOfType<PageHost>(this, includeSelf: false);
            if (pageHost == null)
                return;
            pageHost.NavigateTo(SelectedPage);
        }
    }
}
