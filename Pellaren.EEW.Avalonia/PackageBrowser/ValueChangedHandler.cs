/*
 * Change notification delegate passing sender, old and new value; T must be a reference type.
 */
namespace PackageBrowser
{
	internal delegate void ValueChangedHandler<T>(object sender, T oldValue, T newValue) where T : class;
}
