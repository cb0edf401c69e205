/*
 * Exposes a task as a pending value through three views.
 */
using System.Threading.Tasks;

namespace App.Views;

internal sealed record class DeferredResult<T>(Task<T> WrappedTask) : IPendingValue<T>
{
	Task IPendingValue<T>.Completion => WrappedTask;
	/// <summary>
	/// Reading blocks until the task finishes; failures rethrow as AggregateException.
	/// </summary>
	public T Value => WrappedTask.Result;
	public Task<T> Task => WrappedTask;
}
