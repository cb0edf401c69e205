/*
 * Gathers MEF parts from the application assembly and from each loaded extension assembly into one
 * aggregate catalog, then composes them so every exported IComponentCollector lands in Collectors.
 * LoadExtensions must run before InitializeCollectors. InitializeCollectors wraps each collector
 * in a ComponentBinder, keyed by its assembly-qualified type name, and builds it. Each binder is
 * given the BuildRequest set stored under that name in GeneratorContext's ExtensionsConfig.
 * RefreshAutomatic later reaches every binder created so far.
 */
using App.Serialization;
using Pellaren.EEW;
using Pellaren.EEW.ComponentModel;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Reflection;

namespace Components {
	sealed class ExtensionRegistry : IDisposable {
		/// <summary>
		/// The singleton instance of <see cref="ExtensionRegistry"/>.
		/// </summary>
		public static ExtensionRegistry Instance { get {
			// Created on first access; the private constructor leaves this as the only way to get
			// an instance.
			return _instance ??= new ExtensionRegistry();
		} }
		private static ExtensionRegistry? _instance = null;

		private readonly AggregateCatalog _catalog;
		private readonly CompositionContainer _container;
		private readonly HashSet<Assembly> _assemblies = [];

		private IEnumerable<IComponentCollector> _collectors = [];
		/// <summary>
		/// AllowRecomposition lets the container replace this sequence if the catalogs change after
		/// composition.
		/// </summary>
		[ImportMany(AllowRecomposition = true)]
		public IEnumerable<IComponentCollector> Collectors {
			get => _collectors;
			private set => _collectors = value;
		}
		private readonly Dictionary<string, ComponentBinder> _entries = [];
		public IReadOnlyDictionary<string, ComponentBinder> Entries { get { return _entries; } }

		private ExtensionRegistry() {
			_catalog = new();
			_container = new(_catalog, []);
		}

		public void Dispose() {
			_catalog.Dispose();
			_container.Dispose();
		}

		public void LoadExtensions() {
			_collectExtensionsFromAppAssembly();
			foreach (var ei in ExtensionManager.Instance.Entries) {
				var assembly = ei.LoadedAssembly;
				if (assembly == null) continue;
				try {
					_collectExtensionsFromAssembly(assembly);
				}
				catch (ReflectionTypeLoadException e) {
					// A type-load failure in one extension does not stop the others; its message
					// is passed to that entry's SetName.
					ei.SetName(e.Message);
				}
			}
			// Composition runs after all catalogs are added, which is what fills Collectors.
			_container.ComposeParts(this);
		}

		private void _collectExtensionsFromAppAssembly() {
			_collectExtensionsFromAssembly(typeof(MainApplication).Assembly);
		}

		private void _collectExtensionsFromAssembly(Assembly assembly) {
			// Add returns false for an assembly already seen, so no assembly gets a second
			// catalog.
			if (!_assemblies.Add(assembly)) return;
			_catalog.Catalogs.Add(new AssemblyCatalog(assembly));
		}

		public void InitializeCollectors() {
			foreach (var collector in Collectors) {
				_pushCollector(collector);
			}
		}

		private void _pushCollector(IComponentCollector collector) {
			_getRegistryEntry(collector).BuildAll();
		}

		public void RefreshAutomatic() {
			foreach (var entry in _entries) {
				entry.Value.RefreshAutomatic();
			}
		}

		private ComponentBinder _getRegistryEntry(IComponentCollector collector) {
			var name = _getQualifiedName(collector.GetType());
			if (name == null) throw new TypeLoadException("");
			// Entries are reused per name, so a second collector of the same type keeps the first
			// binder.
			if (!_entries.TryGetValue(name, out var entry)) {
				var config = GeneratorContext.Instance.ExtensionsConfig;
				if (!config.TryGetValue(name, out var requests)) {
					config.Add(name, requests = new HashSet<BuildRequest>());
				}
				_entries.Add(name, entry = new ComponentBinder(collector, requests));
			}
			return entry;
		}
		private static string? _getQualifiedName(Type type) {
			var typeName = type.FullName;
			if (typeName == null) return null;
			// Type Foo.Bar in assembly Baz yields "Foo.Bar, Baz", using the simple assembly name
			// only.
			return Assembly.CreateQualifiedName(type.Assembly.GetName().Name!, typeName);
		}
	}
}
