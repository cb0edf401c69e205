using System;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace CompiledXaml {
	/// <summary>The state a compiled XAML builder fills: its root object and the name scope of the tree.</summary>
	internal sealed class XamlContext<TOwner>(INameScope nameScope) {
		public object? RootObject { get; set; }
		public INameScope NameScope { get; } = nameScope;
	}
}

namespace XamlNamespaces {
	public partial class XamlNamespaceRegistry {
		internal static object BuildLoadingOverlayTheme(IServiceProvider serviceProvider) => LoadingPanelBuilder.BuildControlTheme(serviceProvider);

		private partial class LoadingPanelBuilder {
			static CompiledXaml.XamlContext<ResourceDictionary> CreateContext(IServiceProvider serviceProvider) =>
				new((INameScope?)serviceProvider.GetService(typeof(INameScope)) ?? new NameScope());
		}
	}

	/// <summary>LoadingOverlay's theme, built for the resources that register it.</summary>
	public sealed class LoadingOverlayThemeExtension : MarkupExtension {
		public override object ProvideValue(IServiceProvider serviceProvider) => XamlNamespaceRegistry.BuildLoadingOverlayTheme(serviceProvider);
	}
}
