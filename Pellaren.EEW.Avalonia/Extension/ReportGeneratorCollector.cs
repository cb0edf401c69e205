/*
 * Collects ReportModel generators and keeps the registry of the application's report host in step
 * with the collection. Adds register, removes unregister, and a replacement unregisters the old
 * items before registering the new ones. Each item is cast to a report generator, so an entry of
 * any other type throws.
 */
using App.Serialization;
using Pellaren.Common.Compat;
using Pellaren.EEW.ComponentModel;
using Pellaren.EEW.Report;
using Generators;
using System;
using System.Collections.Specialized;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace Pellaren.EEW.Avalonia.Extension {
	/// <summary>
	/// <see cref="ReportModel"/> 生成器组件收集器。
	/// </summary>
	[Export(typeof(IComponentCollector))]
	public class ReportGeneratorCollector : ComponentCollector<IGenerator<ReportModel>> {
		/// <summary>
		/// Assigned in the constructor, so it stays null until an instance exists.
		/// </summary>
		static ReportGeneratorCollector instance;
		/// <summary>
		/// <see cref="ReportGeneratorCollector"/> 的唯一实例。
		/// </summary>
		public static ReportGeneratorCollector Instance {
			get => instance;
			private set => instance = value;
		}
		private ReportGeneratorCollector() {
			Instance = this;
		}

		/// <inheritdoc/>
		public override string GetName([NotNull] ref CultureInfo culture) => LocalizeExtension.LocalizeWithCulture(Strings.Collector_Report, ref culture);
		/// <inheritdoc/>
		public override bool IsEnabled => true;
		/// <inheritdoc/>
		protected override void OnComponentsChange(object sender, NotifyCollectionChangedEventArgs e) {
			ThrowHelper.ThrowIfNull(e, $"{nameof(e)} is null.");
			var manager = MainApplication.Instance.ReportHost;
			// With no report host yet, the change is dropped entirely, base handling included, so
			// generators added now are not registered later by this method.
			if (manager == null) return;
			switch (e.Action) {
				case NotifyCollectionChangedAction.Add:
					// Add types to generator manager;
					NotifyCollectionChanged_Handler(e, manager);
					break;
				case NotifyCollectionChangedAction.Remove:
					// Remove types from generator manager;
					NotifyCollectionChanged_RemoveHandler(e, manager);
					break;
				case NotifyCollectionChangedAction.Replace:
					NotifyCollectionChanged_RemoveHandler(e, manager);
					NotifyCollectionChanged_Handler(e, manager);
					break;
			}
			// Reached only when a host exists; Move and Reset pass through here without touching
			// the registry.
			base.OnComponentsChange(sender, e);
		}
		private static void NotifyCollectionChanged_Handler(NotifyCollectionChangedEventArgs e, ReportCore.ReportGenerator manager) {
			// The registry is fetched afresh from the host for each item.
			foreach (var i in e.NewItems) manager.GetRegistry().Register((IGenerator<ReportModel>)i);
		}
		private static void NotifyCollectionChanged_RemoveHandler(NotifyCollectionChangedEventArgs e, ReportCore.ReportGenerator manager) {
			foreach (var i in e.OldItems) manager.GetRegistry().Unregister((IGenerator<ReportModel>)i);
		}
	}
}
