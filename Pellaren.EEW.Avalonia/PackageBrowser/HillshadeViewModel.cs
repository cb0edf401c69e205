/*
 * Binds hillshade settings to the shared generator context. It offers every TileSourceKind value
 * as a choice and copies opacity edits straight into the context's layer opacity.
 */
using System;
using App.Serialization;
using Avalonia.Markup.Xaml;

namespace PackageBrowser {
	internal sealed partial class HillshadeViewModel : ViewModelBase {
		public GeneratorContext AppInstance => m_app;
		public TileSourceKind[] Options => m_options;
		private readonly GeneratorContext m_app;

		public HillshadeViewModel() {
			m_app = GeneratorContext.Instance;
			m_options = Enum.GetValues<TileSourceKind>();
			HillshadeOpacity = AppInstance.HillshadeLayerOpacity;
		}

		[CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
		private byte m_hillshadeOpacity;
		/// <summary>
		/// Runs after each change of the byte value and pushes the new value to the context.
		/// </summary>
		partial void OnHillshadeOpacityChanged(byte value) => AppInstance.HillshadeLayerOpacity = value;
		private readonly TileSourceKind[] m_options;
	}
}
