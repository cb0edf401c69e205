namespace Pellaren.Measure;

[Flags]
public enum IntervalEndpointTypes {
	Closed = 0,
	LeftOpen = 1,
	RightOpen = 2,
}

/// <summary>
/// An interval of quantities or numbers; a null or infinite endpoint is unbounded.
/// </summary>
public interface IInterval {
	IntervalEndpointTypes EndpointTypes { get; }
	object? MinValue { get; }
	object? MaxValue { get; }
}
