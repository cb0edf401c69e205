/*
 * Collects Feature generators and mirrors every change to the collection into the registry of the
 * shared feature type converter. Added items are registered and removed items are unregistered. A
 * replacement first unregisters the old items and then registers the new ones, so the converter
 * does not hold both. Once the registry is updated, the base collector handles the change as well.
 */
using App.Serialization;
using Pellaren.Common.Compat;
using Pellaren.EEW.ComponentModel;
using Pellaren.EEW.Features;
using Generators;
using System;
using System.Collections.Specialized;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace Pellaren.EEW.Avalonia.Extension {
	/// <summary>
	/// <see cref="Feature"/> 生成器组件收集器。
	/// </summary>
	[Export(typeof(IComponentCollector))]
	public class FeatureGeneratorCollector : ComponentCollector<IGenerator<Feature>> {
		/// <summary>
		/// Set by the constructor, so it stays null until the collector has been created once.
		/// </summary>
		static FeatureGeneratorCollector instance;
		/// <summary>
		/// <see cref="FeatureGeneratorCollector"/> 的唯一实例。
		/// </summary>
		public static FeatureGeneratorCollector Instance {
			get => instance;
			private set => instance = value;
		}
		private FeatureGeneratorCollector() {
			Instance = this;
		}

		/// <inheritdoc/>
		public override string GetName([NotNull] ref CultureInfo culture) => LocalizeExtension.LocalizeWithCulture(Strings.Collector_Feature, ref culture);
		/// <inheritdoc/>
		public override bool IsEnabled => true;
		/// <inheritdoc/>
		protected override void OnComponentsChange(object sender, NotifyCollectionChangedEventArgs e) {
			ThrowHelper.ThrowIfNull(e, $"{nameof(e)} is null.");
			switch (e.Action) {
				case NotifyCollectionChangedAction.Add:
					// Add types to generator manager;
					NotifyCollectionChanged_Handler(e);
					break;
				case NotifyCollectionChangedAction.Remove:
					// Remove types from generator manager;
					NotifyCollectionChanged_RemoveHandler(e);
					break;
				// Old items go first, so a generator that replaces itself still ends up
				// registered.
				case NotifyCollectionChangedAction.Replace:
					NotifyCollectionChanged_RemoveHandler(e);
					NotifyCollectionChanged_Handler(e);
					break;
			}
			// Other actions such as Move or Reset change no registry entries but still reach the
			// base handler.
			base.OnComponentsChange(sender, e);
		}
		private static void NotifyCollectionChanged_Handler(NotifyCollectionChangedEventArgs e) {
			// Items that are not generators of Feature throw here.
			foreach (var i in e.NewItems) FeatureTypeConverter.Instance.Converter.Register((IGenerator<Feature>)i);
		}
		private static void NotifyCollectionChanged_RemoveHandler(NotifyCollectionChangedEventArgs e) {
			foreach (var i in e.OldItems) FeatureTypeConverter.Instance.Converter.Unregister((IGenerator<Feature>)i);
		}
	}
}
