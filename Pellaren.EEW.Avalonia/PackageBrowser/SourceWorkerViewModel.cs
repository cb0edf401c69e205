/*
 * Wraps a source worker and its status model for display. The constructor resolves a display name
 * and culture, subscribes to the model's PropertyChanged event, and computes the first status text
 * and icon. Each model change refreshes the status message, error count and status text. Commands
 * list the errors with an option to clear them, explain the current state by snackbar or dialog,
 * and stop or remove the worker through the application's report host. Dispose detaches the
 * handler from the model.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using App.Serialization;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Pellaren.EEW;

namespace PackageBrowser {
	internal sealed partial class SourceWorkerViewModel : ViewModelBase, IDisposable {
		public ISourceWorker SourceWorker { get; }
		public ReportCore.SourceStatus Model { get; }
		public string SourceName { get; }
		public System.Globalization.CultureInfo Culture { get; }
		public int ErrorCount => Model.GetErrors().Count;

		public SourceWorkerViewModel(ISourceWorker sourceWorker, ReportCore.SourceStatus model) {
			SourceWorker = sourceWorker;
			Model = model;
			var culture = SharedCultures.CurrentUICulture;
			// GetName receives the culture by ref, so Culture stores whatever value it holds after
			// the call. Workers that are not INamedComponent fall back to their type name and the
			// current UI culture.
			SourceName = (sourceWorker as Pellaren.EEW.ComponentModel.INamedComponent)?.GetName(ref culture) ?? sourceWorker.GetType().Name;
			Culture = culture;
			Model.PropertyChanged += OnClientPropertyChanged;
			// Runs here so m_statusText is assigned before construction ends, as the MemberNotNull
			// attribute declares.
			Source_UpdateText();
		}

		public string StatusMessage {
			get {
				string key;
				// Only running versus not running matters here; connection state is ignored.
				if (Model.IsRunning()) key = "/State/Ready";
				else key = "/State/Terminated";
				return LocalizeExtension.Localize(key);
			}
		}
		public void Dispose() {
			Model.PropertyChanged -= OnClientPropertyChanged;
		}
		private void OnClientPropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e) {
			// This notification is raised on whichever thread the model raised its event, unlike
			// the posted updates below.
			if (e.PropertyName == "State")
				OnPropertyChanged(nameof(StatusMessage));
			// Runs for every model property change, "State" included.
			Avalonia.Threading.Dispatcher.UIThread.Post(() => {
				OnPropertyChanged(nameof(ErrorCount));
				Source_UpdateText();
			});
		}

		[System.Diagnostics.CodeAnalysis.MemberNotNull(nameof(m_statusText))]
		private void Source_UpdateText() {
			// There are four outcomes: running and connected, running but not yet connected,
			// stopped with a termination exception, and stopped without one.
			if (Model.IsRunning()) {
				if (Model.IsConnected()) {
					StatusText = LocalizeExtension.Localize("/State/Connected");
					StatusIcon = GetDynamicResource("Heroicons.CheckCircle.Outline") as Avalonia.Media.Geometry;
				}
				else {
					StatusText = LocalizeExtension.Localize("/State/Connecting");
					StatusIcon = GetDynamicResource("Heroicons.ArrowPath") as Avalonia.Media.Geometry;
				}
			}
			else if (Model.GetTerminationException() != null) {
				StatusText = LocalizeExtension.Localize("/State/Terminated");
				StatusIcon = GetDynamicResource("Heroicons.ExclamationCircle.Outline") as Avalonia.Media.Geometry;
			}
			else {
				StatusText = LocalizeExtension.Localize("/State/Dirty");
				StatusIcon = GetDynamicResource("Heroicons.TiltShift") as Avalonia.Media.Geometry;
			}
		}
		private static object? GetDynamicResource(string key) {
			// Returns null when the key is missing. The callers' "as Geometry" also turns a
			// non-geometry resource into null, which leaves the icon empty.
			if (MainApplication.Instance.TryGetResource(key, null, out var result)) return result;
			return null;
		}

		[RelayCommand] public async Task SendReportAsync() {
			var dialog = new MessageDialogViewModel {
				Name = LocalizeExtension.Localize("/Dialog/SourceWorker/Errors"),
				Description = string.Join('\n', Model.GetErrors().Select(ExceptionMessageExtensions.GetFullMessage)),
			};
			// The clear option returns true and Close returns false, so only the clear choice can
			// pass the check below.
			dialog.Archive.Add(new CommandItem(LocalizeExtension.Localize("/Dialog/SourceWorker/ClearErrors"), true));
			dialog.Items.Add(new CommandItem(LocalizeExtension.Localize("/Dialog/Close"), false));
			var result = await DialogHostService.ShowDialog(dialog).ConfigureAwait(true);
			// Any other result, including a null from a dismissed dialog, leaves the errors in
			// place.
			if (result is bool confirmed && confirmed) {
				Model.GetErrors().Clear();
				// Raised directly so the view shows the emptied list straight away.
				OnPropertyChanged(nameof(ErrorCount));
			}
		}

		[RelayCommand] public async Task ShowStatusAsync() {
			if (Model.IsRunning()) {
				if (Model.IsConnected()) {
					Material.Styles.Controls.SnackbarHost.Post(LocalizeExtension.Localize("/Message/SourceWorker/Connected"), "Root", Avalonia.Threading.DispatcherPriority.Normal);
				}
				else {
					var ex = Model.GetConnectionException();
					if (ex != null) {
						var dialog = new MessageDialogViewModel {
							Name = LocalizeExtension.Localize("/Dialog/SourceWorker/Error"),
							Description = string.Format(SharedCultures.CurrentCulture, "{0}\n\n{1}", LocalizeExtension.Localize("/Message/SourceWorker/ReconnectFail"), ExceptionMessageExtensions.GetFullMessage(ex)),
						};
						dialog.Archive.Add(new CommandItem(LocalizeExtension.Localize("/Dialog/OK"), null));
						await DialogHostService.ShowDialog(dialog).ConfigureAwait(true);
					}
					else {
						Material.Styles.Controls.SnackbarHost.Post(LocalizeExtension.Localize("/Message/SourceWorker/Connecting"), "Root", Avalonia.Threading.DispatcherPriority.Normal);
					}
				}
			}
			else {
				var ex = Model.GetTerminationException();
				if (ex != null) {
					var dialog = new MessageDialogViewModel {
						Name = LocalizeExtension.Localize("/Dialog/SourceWorker/Error"),
						Description = string.Format(SharedCultures.CurrentUICulture, "{0}\n\n{1}", LocalizeExtension.Localize(HandleReconnectException(ex) ? "/Message/SourceWorker/ClientFail" : "/Message/SourceWorker/OpFail"), ExceptionMessageExtensions.GetFullMessage(ex)),
					};
					dialog.Archive.Add(new CommandItem(LocalizeExtension.Localize("/Dialog/OK"), null));
					await DialogHostService.ShowDialog(dialog).ConfigureAwait(true);
				}
				else {
					Material.Styles.Controls.SnackbarHost.Post(LocalizeExtension.Localize("/Message/SourceWorker/Stopped"), "Root", Avalonia.Threading.DispatcherPriority.Normal);
				}
			}
		}

		[RelayCommand] public void Dismiss() {
			var host = MainApplication.Instance.ReportHost;
			// Does nothing when no report host exists.
			if (host == null) return;
			// A running worker is stopped instead of removed. Only a worker that is not running is
			// removed from the host.
			if (Model.IsRunning()) host.Stop(SourceWorker, false);
			else host.Remove(SourceWorker);
		}

		private static bool HandleReconnectException(Exception ex) {
			// Recurses through nested aggregates. For example, [ClientException,
			// Aggregate[ClientException]] gives true, and one other inner exception anywhere gives
			// false. An aggregate with no inner exceptions gives true, because All is true on an
			// empty sequence.
			if (ex is AggregateException aex) return aex.InnerExceptions.All(HandleReconnectException);
			if (ex is SourceWorkerClientException) return true;
			return false;
		}

		/// <summary>
		/// The toolkit's source generator turns these fields into StatusIcon and StatusText
		/// properties that raise change notifications.
		/// </summary>
		[ObservableProperty] Avalonia.Media.Geometry m_statusIcon;
		[ObservableProperty] string m_statusText;
	}
}
