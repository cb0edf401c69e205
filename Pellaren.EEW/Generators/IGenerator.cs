using System.Globalization;

namespace Generators;

/// <summary>Makes a <typeparamref name="T"/> from a source object (a message, a report) of <see cref="SourceType"/>.</summary>
public interface IGenerator<T> {
	/// <summary>The type of the sources it takes; subtypes of it are taken too.</summary>
	Type SourceType { get; }

	/// <param name="context">What the host hands generators of this kind (e.g. an IReportGeneratorContext), or null.</param>
	/// <param name="culture">Becomes the culture of the result.</param>
	/// <returns>Null when the source yields nothing.</returns>
	T? Generate(object source, object? context, ref CultureInfo culture);
}
