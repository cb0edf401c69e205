/*
 * Gives text under two names, primary and fallback, each paired with the culture it belongs to.
 */
using System.Globalization;

namespace PropertyBindings
{
	internal interface ILocalizedText
	{
		string PrimaryName { get; }
		CultureInfo PrimaryCulture { get; }
		string FallbackName { get; }
		CultureInfo FallbackCulture { get; }
	}
}
