/*
 * Pairs a value with a Completion task; T is covariant since it is only read.
 */
using System.Threading.Tasks;

namespace App.Views
{
	internal interface IPendingValue<out T>
	{
		Task Completion { get; }
		T Value { get; }
	}
}
