/*
 * A templated control that shows a progress bar while a pending value's task runs, then either the
 * task's error message or the loaded value. Assigning LoadTask cancels any previous wait and
 * attaches a continuation that posts UpdateVisualState to the UI thread when the task finishes.
 * UpdateVisualState reads the current LoadTask each time and toggles the three template parts it
 * finds in OnApplyTemplate. Dispose cancels the outstanding wait so a finished task no longer
 * touches the control.
 */
using App.Serialization;
using Avalonia;
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Controls.Metadata;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Threading;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace App.Views;
/// <summary>
/// Represents a control that shows a progress indicator while a pending value is loading, and then shows the value or the error message.
/// </summary>
[TemplatePart(Name = PART_ProgressBar, Type = typeof(ProgressBar))]
[TemplatePart(Name = PART_ExceptionTextBlock, Type = typeof(TextBlock))]
[TemplatePart(Name = PART_Content, Type = typeof(ContentControl))]
internal sealed class LoadingOverlay : TemplatedControl, IDisposable
{
    /// <summary>
    /// Defines the <see cref="DataTemplate"/> property.
    /// </summary>
    public static readonly StyledProperty<IDataTemplate?> DataTemplateProperty = AvaloniaProperty.Register<LoadingOverlay, IDataTemplate?>(nameof(DataTemplate));

    /// <summary>
    /// Defines the <see cref="LoadTask"/> property.
    /// </summary>
    public static readonly StyledProperty<IPendingValue<object>?> LoadTaskProperty = AvaloniaProperty.Register<LoadingOverlay, IPendingValue<object>?>(nameof(LoadTask));

    /// <summary>
    /// Defines the <see cref="Padding"/> property.
    /// </summary>
    public new static readonly StyledProperty<Thickness> PaddingProperty = AvaloniaProperty.Register<LoadingOverlay, Thickness>(nameof(Padding));

    /// <summary>
    /// Gets or sets the template used to display the loaded value.
    /// </summary>
    public IDataTemplate? DataTemplate
    {
        get => GetValue(DataTemplateProperty);
        set => SetValue(DataTemplateProperty, value);
    }

    /// <summary>
    /// Gets or sets the pending value to be awaited in order to gain the resulting content.
    /// </summary>
    public IPendingValue<object>? LoadTask
    {
        get => GetValue(LoadTaskProperty);
        set => SetValue(LoadTaskProperty, value);
    }
    /// <summary>
    /// Gets or sets the padding of the resulting content.
    /// </summary>
    public new Thickness Padding
    {
        get => GetValue(PaddingProperty);
        set => SetValue(PaddingProperty, value);
    }

    /// <inheritdoc/>
    protected override void OnApplyTemplate(TemplateAppliedEventArgs e)
    {
        base.OnApplyTemplate(e);

        ArgumentNullException.ThrowIfNull(e);
        // Find returns null when the template lacks a part with that name, so every later use of
        // these fields checks for null first.
        _progressBar = e.NameScope.Find<ProgressBar>(PART_ProgressBar);
        _exceptionTextBlock = e.NameScope.Find<TextBlock>(PART_ExceptionTextBlock);
        _content = e.NameScope.Find<ContentControl>(PART_Content);

        // Runs after the lookups because a LoadTask assigned before the template was applied had
        // no parts to update.
        UpdateVisualState();
    }

    private const string PART_ProgressBar = "PART_Indicator";
    private const string PART_ExceptionTextBlock = "PART_TextBlock";
    private const string PART_Content = "PART_ContentControl";

    private ProgressBar? _progressBar;
    private TextBlock? _exceptionTextBlock;
    private ContentControl? _content;
    private CancellationTokenSource? _taskCompletionSource;


    #region External Methods

    /// <inheritdoc/>
    public void Dispose()
    {
        // Exchange clears the field before cancelling, so Dispose and OnPropertyChanged never
        // cancel or dispose the same source twice.
        var taskCompletionSource = Interlocked.Exchange(ref _taskCompletionSource, null);
        if (taskCompletionSource is null) return;

        taskCompletionSource.Cancel();
        taskCompletionSource.Dispose();
    }

    /// <inheritdoc/>
    protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
    {
        base.OnPropertyChanged(change);

        if (change.Property != LoadTaskProperty)
            return;

        // Reads the new LoadTask, so an already completed task is shown at once without waiting
        // for the continuation.
        UpdateVisualState();
        var prevTaskCompletionSource = Interlocked.Exchange(ref _taskCompletionSource, null);
        if (prevTaskCompletionSource is not null)
        {
            prevTaskCompletionSource.Cancel();
            prevTaskCompletionSource.Dispose();
        }

        // A null or differently typed value leaves no continuation and no token source behind.
        if (change.NewValue is not IPendingValue<object> pending) return;

        _taskCompletionSource = new CancellationTokenSource();
        // The token stops the continuation from running if it is cancelled before the task
        // completes, so a replaced task cannot overwrite the view. The continuation runs for
        // success and failure alike, and Post moves the update onto the UI thread.
        _ = pending.Completion.ContinueWith(t => Dispatcher.UIThread.Post(UpdateVisualState), _taskCompletionSource.Token, TaskContinuationOptions.None, TaskScheduler.Current);
    }

    #endregion


    #region Private Methods

    private void UpdateVisualState()
    {
        var pending = LoadTask;
        if (pending is null) return;

        var task = pending.Completion;
        if (task is null) return;

        // For example, while the task is still running, the content is hidden and the progress bar
        // is shown; once it has succeeded, the bar is hidden and the content shows pending.Value.
        if (!task.IsCompleted)
        {
            if (_progressBar is null) return;
            if (_content is not null) _content.IsVisible = false;
            _progressBar.IsVisible = true;
            return;
        }

        if (_progressBar is not null) _progressBar.IsVisible = false;

        // A faulted task shows its exception text; the content control's visibility is left as it
        // was.
        if (task.IsFaulted)
        {
            if (_exceptionTextBlock is null) return;
            _exceptionTextBlock.IsVisible = true;
            // Task.Exception is the AggregateException that wraps the failure, passed whole to
            // GetFullMessage.
            _exceptionTextBlock.Text = task.Exception is { } exception ? ExceptionMessageExtensions.GetFullMessage(exception) : null;
            return;
        }

        if (_exceptionTextBlock is not null) _exceptionTextBlock.IsVisible = false;
        if (_content is null) return;
        _content.IsVisible = true;
        // Value is read only after the task has completed without fault.
        _content.Content = pending.Value;
    }

    #endregion


    /// <summary>
    /// Returns the base layout result unchanged.
    /// </summary>
    protected override Size ArrangeOverride(Size finalSize)
    {
        var result = base.ArrangeOverride(finalSize);
        return result;
    }
}
