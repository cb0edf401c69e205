using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace Pellaren.Common.Compat;

public static class ThrowHelper {
	public static void ThrowIfNull([NotNull] object? argument, [CallerArgumentExpression(nameof(argument))] string? paramName = null) {
		if (argument is null) throw new ArgumentNullException(paramName);
	}
}
