/*
 * Starts loading extensions on a background task when constructed, then moves completion onto the
 * UI thread, where it lists named or labelled entries, records any fault message, and closes the
 * dialog only if no error was flagged.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using App.Serialization;
using Avalonia.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Components;

namespace PackageBrowser;

sealed partial class ExtensionLoadViewModel : ViewModelBase {
	[ObservableProperty] string _errorMessage;
	[ObservableProperty] bool _hasError;
	[ObservableProperty] bool _isLoading;

	RelayCommand _loadCommand;
	/// <summary>
	/// Created on first access and then reused; its action only closes the dialog.
	/// </summary>
	public IRelayCommand LoadCommand => _loadCommand ??= new RelayCommand(LoadData);

	public ObservableCollection<Components.ExtensionViewModel> Items { get; } = [];

	public ExtensionLoadViewModel() {
		IsLoading = true;
		Task.Run(ExtensionManager.Instance.LoadAsync, CancellationToken.None).ContinueWith(OnLoadCompleted, CancellationToken.None, TaskContinuationOptions.None, TaskScheduler.Current);
	}

	public static void LoadData() {
		DialogHostService.CloseDialog();
	}

	void OnLoadCompleted(Task task) {
		// The continuation may run off the UI thread, so updates to Items and bound properties are
		// posted to the dispatcher.
		Dispatcher.UIThread.Post(() => OnLoaded(task));
	}

	void OnLoaded(Task task) {
		// Pages that list builders rebuild from the newly loaded extensions.
		ExtensionManager.Instance.NotifyChanged();
		IsLoading = false;
		foreach (var item in ExtensionManager.Instance.Entries.Where(item => item.Name != null || !string.IsNullOrEmpty(item.Label))) {
			HasError = true;
			Items.Add(item);
		}
		if (task.IsFaulted) {
			HasError = true;
			ErrorMessage = UnwrapAggregationExceptionMessage(task.Exception);
		}
		if (!HasError) DialogHostService.CloseDialog();
	}

	/// <summary>
	/// Recurses through nested aggregates, so inner messages "a" and "b" become "a b"; null yields
	/// null.
	/// </summary>
	static string UnwrapAggregationExceptionMessage(System.Exception ex) {
		return ex switch {
			null => null,
			AggregateException ae => string.Join(' ', ae.InnerExceptions.Select(UnwrapAggregationExceptionMessage)),
			_ => ex.Message,
		};
	}
}
