using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Threading.Channels;
using App.Serialization;
using Framework;
using Generators;
using Pellaren.EEW;
using Pellaren.EEW.Report;
using Pellaren.EEW.TTS;

namespace ReportCore;

/// <summary>
/// The report engine: runs the source workers, turns each message they deliver into a report with the
/// report generators, raises <see cref="ReportGenerated"/> and speaks what the speech generators make of it.
/// </summary>
public sealed class ReportGenerator {
	readonly AudioOutput? _audio;
	readonly TypeGeneratorConverter<ReportModel> _reports = new();
	readonly TypeGeneratorConverter<TTSEntry> _speech = new();
	readonly Channel<(SourceStatus Status, object Message)> _messages = Channel.CreateUnbounded<(SourceStatus, object)>();
	readonly Dictionary<ISourceWorker, (SourceStatus Status, CancellationTokenSource Stop)> _workers = [];

	public event EventHandler<ReportModel>? ReportGenerated;
	/// <summary>A worker was added or removed.</summary>
	public event NotifyCollectionChangedEventHandler? WorkersChanged;

	public ReportGenerator(AudioOutput? audio) {
		_audio = audio;
	}

	public void SetReportGeneratorContext(IReportGeneratorContext context) => _reports.Context = context;
	public void SetTTSMessageGeneratorContext(ITTSMessageGeneratorContext context) => _speech.Context = context;

	public GeneratorRegistry<Type, IGenerator<ReportModel>, ReportModel> GetRegistry() => _reports;
	public GeneratorRegistry<Type, IGenerator<TTSEntry>, TTSEntry> GetSpeechRegistry() => _speech;

	public IEnumerable<KeyValuePair<ISourceWorker, SourceStatus>> GetWorkers() {
		lock (_workers) return [.. _workers.Select(p => KeyValuePair.Create(p.Key, p.Value.Status))];
	}

	/// <summary>Starts the worker; a worker already added is started again if it has stopped.</summary>
	public void Add(ISourceWorker worker) {
		SourceStatus? status = null;
		var stop = new CancellationTokenSource();
		lock (_workers) {
			if (_workers.TryGetValue(worker, out var entry)) {
				if (entry.Status.IsRunning()) return;
				status = entry.Status;
			}
			else status = new SourceStatus(m => _messages.Writer.TryWrite((status!, m)));
			_workers[worker] = (status, stop);
			status.SetState(true, null);
		}
		Task.Run(() => RunWorker(worker, status, stop.Token));
		WorkersChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, worker));
	}

	/// <summary>Stops the worker, and with <paramref name="remove"/> also takes it off the list.</summary>
	public void Stop(ISourceWorker worker, bool remove) {
		lock (_workers) {
			if (!_workers.TryGetValue(worker, out var entry)) return;
			entry.Stop.Cancel();
			if (remove) _workers.Remove(worker);
		}
		if (remove) WorkersChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, worker));
	}

	public void Remove(ISourceWorker worker) => Stop(worker, true);

	static async Task RunWorker(ISourceWorker worker, SourceStatus status, CancellationToken token) {
		Exception? failure = null;
		try {
			await worker.RunAsync(status, token).ConfigureAwait(false);
		}
		catch (OperationCanceledException) when (token.IsCancellationRequested) { }
		catch (Exception ex) {
			failure = ex;
			Trace.TraceError("Source worker {0} failed: {1}", worker, ex);
		}
		status.SetState(false, failure);
	}

	/// <summary>Handles the delivered messages until <paramref name="cancellationToken"/> is cancelled.</summary>
	public async Task Run(CancellationToken cancellationToken) {
		await foreach (var (status, message) in _messages.Reader.ReadAllAsync(cancellationToken).ConfigureAwait(false))
			Process(status, message);
	}

	/// <summary>A generator's failure becomes an error of the source that delivered the message.</summary>
	void Process(SourceStatus status, object message) {
		try {
			var culture = SharedCultures.CurrentUICulture;
			var report = _reports.Convert(message, ref culture);
			if (report == null) return;
			ReportGenerated?.Invoke(this, report);
			if (_audio == null) return;
			var speechCulture = culture;
			var entry = _speech.Convert(message, ref speechCulture) ?? _speech.Convert(report, ref speechCulture);
			if (entry != null) _audio.Speak(entry.Text, entry.Culture);
		}
		catch (Exception ex) {
			status.ReportError(ex);
		}
	}
}

/// <summary>The state of one source worker, as the worker reports it.</summary>
public sealed class SourceStatus : INotifyPropertyChanged, ISourceWorkerContext {
	readonly Action<object> _deliver;
	readonly ErrorList _errors = new();
	bool _running, _connected;
	Exception? _termination, _connection;

	public event PropertyChangedEventHandler? PropertyChanged;

	public SourceStatus(Action<object> deliver) {
		_deliver = deliver;
	}

	public bool IsRunning() => _running;
	public bool IsConnected() => _running && _connected;
	/// <summary>Why the worker ended, or null when it is running or was stopped.</summary>
	public Exception? GetTerminationException() => _termination;
	public Exception? GetConnectionException() => _connection;
	public ICollection<Exception> GetErrors() => _errors;

	public void Deliver(object message) => _deliver(message);

	public void SetConnected(bool connected, Exception? error = null) {
		_connected = connected;
		_connection = error;
		OnPropertyChanged("Connection");
	}

	public void ReportError(Exception error) {
		_errors.Add(error);
		OnPropertyChanged("Errors");
	}

	internal void SetState(bool running, Exception? termination) {
		_running = running;
		_termination = termination;
		if (!running) _connected = false;
		OnPropertyChanged("State");
	}

	void OnPropertyChanged(string name) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));

	/// <summary>Added to by the worker's thread, read and cleared by the UI: enumeration walks a copy.</summary>
	sealed class ErrorList : ICollection<Exception> {
		readonly List<Exception> _list = [];
		public int Count { get { lock (_list) return _list.Count; } }
		public bool IsReadOnly => false;
		public void Add(Exception item) { lock (_list) _list.Add(item); }
		public void Clear() { lock (_list) _list.Clear(); }
		public bool Contains(Exception item) { lock (_list) return _list.Contains(item); }
		public void CopyTo(Exception[] array, int arrayIndex) { lock (_list) _list.CopyTo(array, arrayIndex); }
		public bool Remove(Exception item) { lock (_list) return _list.Remove(item); }
		public IEnumerator<Exception> GetEnumerator() { lock (_list) return _list.ToList().GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}
}
