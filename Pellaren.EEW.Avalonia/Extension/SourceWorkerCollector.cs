/*
 * Copies changes in the collected source worker components into the registry held by
 * ComponentStore, then passes each change on to the base collector. Add and Remove events add or
 * remove every changed item, and Replace removes the old items before adding the new ones. While
 * the store has no registry, nothing is copied and the base is not notified. The private
 * constructor records the instance in a static property.
 */
using App.Serialization;
using Pellaren.Common.Compat;
using Pellaren.EEW.ComponentModel;
using Pellaren.EEW.Extensions;
using Registries;
using System.Collections.Specialized;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace Pellaren.EEW.Avalonia.Extension;

[Export(typeof(IComponentCollector))]
public class SourceWorkerCollector : ComponentCollector<ISourceWorker> {
	public static SourceWorkerCollector Instance { get; private set; }
	private SourceWorkerCollector() {
		Instance = this;
	}
	public override string GetName([NotNull] ref CultureInfo locale) {
		return LocalizeExtension.LocalizeWithCulture("Source_Title", ref locale);
	}
	public override bool IsEnabled => false;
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
		// Other actions, such as Reset or Move, reach this call without changing the registry.
		base.OnComponentsChange(sender, e);
	}
	/// <summary>
	/// The cast throws InvalidCastException if an added item is not an ISourceWorker.
	/// </summary>
	private static void OnComponentsChangeAdd(NotifyCollectionChangedEventArgs e, ComponentRegistry components) {
		foreach (var component in e.NewItems)
			components.Add((ISourceWorker)component);
	}
	private static void OnComponentsChangeRemove(NotifyCollectionChangedEventArgs e, ComponentRegistry components) {
		foreach (var component in e.OldItems)
			components.Remove((ISourceWorker)component, true);
	}
}
