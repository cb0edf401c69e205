namespace Pellaren.EEW;

/// <summary>
/// A source of messages (e.g. an EEW feed). The host runs it; each message it delivers goes to the
/// report generators whose source type it has.
/// </summary>
public interface ISourceWorker {
	/// <summary>Runs until stopped by <paramref name="cancellationToken"/>; an exception ends the worker as failed.</summary>
	Task RunAsync(ISourceWorkerContext context, CancellationToken cancellationToken);
}

/// <summary>The host's side of a running worker.</summary>
public interface ISourceWorkerContext {
	void Deliver(object message);
	/// <summary>Whether the worker reaches its source; <paramref name="error"/> tells why not.</summary>
	void SetConnected(bool connected, Exception? error = null);
	/// <summary>An error the worker goes on after, e.g. a message it could not read.</summary>
	void ReportError(Exception error);
}

/// <summary>The source refused the worker (a client-side failure, not a broken connection).</summary>
public class SourceWorkerClientException : Exception {
	public SourceWorkerClientException(string message) : base(message) { }
	public SourceWorkerClientException(string message, Exception inner) : base(message, inner) { }
}
