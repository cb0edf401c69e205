/*
 * Copies changes in the collected TTS message generators into the generator collection returned by
 * the ComponentStore registry, then passes each change on to the base collector. Add and Remove
 * events add or remove every changed item, and Replace removes the old items before adding the new
 * ones. While the store has no registry, nothing is copied and the base is not notified. Unlike
 * the source worker collector, this one reports itself as enabled.
 */
using App.Serialization;
using Pellaren.EEW.ComponentModel;
using Pellaren.EEW.Extensions;
using Pellaren.EEW.TTS;
using Registries;
using System;
using System.Collections.Specialized;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using Pellaren.Common.Compat;
using Generators;

namespace Pellaren.EEW.Avalonia.Extension;

[Export(typeof(IComponentCollector))]
public class TTSMessageGeneratorCollector : ComponentCollector<IGenerator<TTSEntry>> {
	public static TTSMessageGeneratorCollector Instance { get; private set; }
	private TTSMessageGeneratorCollector() {
		Instance = this;
	}
	public override string GetName([NotNull] ref CultureInfo locale) {
		return LocalizeExtension.LocalizeWithCulture("TTS_MessageGenerator_Title", ref locale);
	}
	public override bool IsEnabled => true;
	protected override void OnComponentsChange(object sender, NotifyCollectionChangedEventArgs e) {
		ThrowHelper.ThrowIfNull(e);
		var components = ComponentStore.Instance.Registry;
		if (components == null) return;
		switch (e.Action) {
			case NotifyCollectionChangedAction.Add:
				OnComponentsChangeAdd(e, components);
				break;
			case NotifyCollectionChangedAction.Remove:
				OnComponentsChangeRemove(e, components);
				break;
			case NotifyCollectionChangedAction.Replace:
				OnComponentsChangeRemove(e, components);
				OnComponentsChangeAdd(e, components);
				break;
		}
		// Other actions, such as Reset or Move, reach this call without changing the generator
		// collection.
		base.OnComponentsChange(sender, e);
	}
	private static void OnComponentsChangeAdd(NotifyCollectionChangedEventArgs e, ComponentRegistry components) {
		// The typed foreach casts each item, so an item of another type throws
		// InvalidCastException.
		foreach (IGenerator<TTSEntry> component in e.NewItems)
			components.GetGenerators().Add(component);
	}
	private static void OnComponentsChangeRemove(NotifyCollectionChangedEventArgs e, ComponentRegistry components) {
		foreach (IGenerator<TTSEntry> component in e.OldItems)
			components.GetGenerators().Remove(component);
	}
}
