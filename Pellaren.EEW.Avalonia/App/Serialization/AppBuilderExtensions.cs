/*
 * Replaces the font manager that Avalonia sets up during rendering-subsystem initialization with a
 * FallbackFontManager wrapping it. The builder's original initializer is kept in a
 * FontManagerState object, and a new callback runs it before the swap.
 */
using Avalonia;
using Avalonia.Platform;
using System;

namespace App.Serialization
{
	public static class AppBuilderExtensions
	{
		public static AppBuilder UseFallbackFontManager(this AppBuilder source)
		{
			FontManagerState state = new FontManagerState();
			ArgumentNullException.ThrowIfNull(source, nameof(source));
			state.originalInitializer = source.RenderingSubsystemInitializer;
			return source.UseRenderingSubsystem(new Action(state.RegisterFontManager), source.RenderingSubsystemName);
		}

		private sealed class FontManagerState
		{
			public Action originalInitializer;

			internal void RegisterFontManager()
			{
				// The original initializer must run first, because it binds the platform font
				// manager that the next lines fetch and wrap.
				originalInitializer?.Invoke();
				AvaloniaLocator locator = AvaloniaLocator.CurrentMutable;
				IFontManagerImpl fontManager = locator.GetRequiredService<IFontManagerImpl>();
				locator.Bind<IFontManagerImpl>().ToConstant(new FallbackFontManager(fontManager));
			}
		}
	}
}
