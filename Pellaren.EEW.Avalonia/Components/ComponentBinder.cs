/*
 * Keeps a set of build requests in step with a collector's builders and turns each request into a
 * component added to the collector. Each request is synced to its builder, then built: stored
 * builder properties are applied, the builder is called, and object properties are applied to the
 * result. Every build, removal or restore is logged in Changes and raised as an event. In
 * automatic mode, builders without properties get requests automatically, and removing such a
 * component leaves a removal request in its place.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using App.Serialization;
using Pellaren.EEW;
using Pellaren.EEW.ComponentModel;

namespace Components {
	internal sealed class ComponentBinder {
		private readonly IComponentCollector _collector;
		/// <summary>
		/// The set is shared with the caller by reference and modified in place by the methods
		/// below.
		/// </summary>
		private readonly HashSet<BuildRequest> _requests;
		public event EventHandler<BuildContext>? ComponentAdded;
		public event EventHandler<BuildContext>? ComponentRemoved;
		public IComponentCollector Collector => _collector;
		public bool IsAutomatic => Collector.IsAutomatic;
		public IReadOnlyList<BuildContext> Changes => _changes;
		private readonly List<BuildContext> _changes = new();
		public ComponentBinder(IComponentCollector collector, HashSet<BuildRequest> requests) {
			_collector = collector;
			_requests = requests;
		}
		/// <summary>
		/// A failure in one request does not stop the loop. Failed requests are dropped, and their
		/// exceptions, each prefixed with the request name or type, are thrown together after
		/// RefreshAutomatic.
		/// </summary>
		public void BuildAll() {
			Update();
			Collection<(Exception, BuildRequest)>? catches = null;
			foreach (var request in _requests) {
				var def = GetBuilder(request);
				try {
					TryBuild(def, request);
				}
				catch (Exception ex) {
					if (catches is null) catches = new();
					var name = request.Name ?? request.Type;
					var wrapped = new InvalidOperationException(string.Format(SharedCultures.CurrentCulture, LocalizeExtension.Localize("{0}: {1}"), name, ex.Message), ex);
					catches.Add((wrapped, request));
				}
			}
			RefreshAutomatic();
			if (catches is null) return;
			foreach (var pair in catches) {
				_requests.Remove(pair.Item2);
			}
			throw new AggregateException(catches.Select(e => e.Item1));
		}
		private void Update() {
			// Changes are gathered first because the set cannot be modified while it is
			// enumerated; requests whose builder is gone are dropped.
			Collection<(BuildRequest, BuildRequest?)> updates = new();
			foreach (var request in _requests) {
				var def = GetBuilder(request);
				if (def is null) {
					updates.Add((request, null));
					continue;
				}
				var synced = SyncRequest(def, request);
				if (ReferenceEquals(synced, request)) continue;
				updates.Add((request, synced));
			}
			foreach (var pair in updates) {
				_requests.Remove(pair.Item1);
				if (pair.Item2 is not null) _requests.Add(pair.Item2);
			}
		}
		public void RefreshAutomatic() {
			if (!Collector.IsAutomatic) return;
			foreach (var def in Collector.Builders) {
				if (def.GetProperties().Any()) continue;
				var type = def.GetType().AssemblyQualifiedName ?? throw new TypeLoadException();
				var request = new BuildRequest(type, new Dictionary<string, byte[]>());
				// Skipped when this type's removal request, as left by RemoveComponent, is
				// present.
				if (_requests.Contains(new BuildRequest(type, true))) continue;
				TryAddKey(def, ref request);
			}
		}
		/// <summary>
		/// Returns false if an equal request already exists or nothing was built. Any request this
		/// call added is taken back out on failure or exception. The synced request is passed back
		/// through ref.
		/// </summary>
		public bool TryAddKey(IBuilder def, ref BuildRequest request) {
			request = SyncRequest(def, request);
			if (!_requests.Add(request)) return false;
			try {
				if (TryBuild(def, request)) return true;
				_requests.Remove(request);
				return false;
			}
			catch {
				_requests.Remove(request);
				throw;
			}
		}
		/// <summary>
		/// Returns false if the request was absent or its builder is gone; otherwise re-adds the
		/// request with the removal flag cleared.
		/// </summary>
		public bool RestoreComponent(BuildContext context) {
			var request = context.Descriptor;
			if (!_requests.Remove(request)) return false;
			_changes.Remove(context);
			if (ComponentRemoved is { } e) e(this, context);
			var def = GetBuilder(request);
			if (def is null) return false;
			request = request.WithRemoval(false);
			return TryAddKey(def, ref request);
		}
		public bool RemoveComponent(BuildContext context) {
			var request = context.Descriptor;
			if (!_requests.Remove(request)) return false;
			_changes.Remove(context);
			if (ComponentRemoved is { } removed) removed(this, context);
			Collector.Components.Remove(context.State);
			// Only property-less builders in automatic mode get a removal request, matching those
			// RefreshAutomatic creates.
			if (!IsAutomatic || request.BuilderProperties.Count != 0) return true;
			request = request.WithRemoval(true);
			_requests.Add(request);
			context = new BuildContext(null, GetBuilder(request), request);
			_changes.Add(context);
			if (ComponentAdded is { } added) added(this, context);
			return true;
		}
		/// <summary>
		/// Example: a request stored under an old type name with property A, for a builder exposing
		/// A and B, comes back with the current type name and B serialized from the builder; A
		/// keeps its bytes. If nothing changed, the same instance is returned, which Update checks
		/// by reference.
		/// </summary>
		private static BuildRequest SyncRequest(IBuilder def, BuildRequest request) {
			var type = def.GetType().AssemblyQualifiedName ?? throw new TypeLoadException();
			string? newType = request.Type == type ? null : type;
			bool changed = false;
			var props = new Dictionary<string, byte[]>(request.BuilderProperties);
			foreach (var p in def.GetProperties()) {
				var name = p.Name;
				if (props.ContainsKey(name)) continue;
				props.Add(name, JsonPropertySerializers.SerializeProperty(p.GetValue(def), p));
				changed = true;
			}
			if (newType is null && !changed) return request;
			return request.WithTypeAndProperties(newType, changed ? props : null);
		}
		private bool TryBuild(IBuilder? def, BuildRequest request) {
			if (def is null) {
				return false;
			}
			// Removal requests are logged but never built, so TryBuild returns false.
			var component = request.IsRemoval ? null : Build(request, def);
			var context = new BuildContext(component, def, request);
			_changes.Add(context);
			if (ComponentAdded is { } e) e(this, context);
			if (component is null) return false;
			Collector.Components.Add(component);
			return true;
		}
		private IBuilder? GetBuilder(BuildRequest request) {
			// An extension's builders live in its own load context, which Type.GetType does not see.
			var type = Type.GetType(request.Type, n => Collector.Builders.Select(b => b.GetType().Assembly).FirstOrDefault(a => a.GetName().Name == n.Name), null);
			if (type is null) return null;
			// SingleOrDefault throws if two builders share a type.
			return Collector.Builders.SingleOrDefault(b => b.GetType() == type);
		}
		private static object Build(BuildRequest request, IBuilder bi) {
			ApplyModel(bi, request.BuilderProperties);
			var p = SharedCultures.CurrentUICulture;
			object component;
			try {
				component = bi.Build(ref p);
			} catch (Exception ex) {
				throw new ModelApplyingException(string.Format(SharedCultures.CurrentCulture, LocalizeExtension.Localize("PreviewRegion_BuilderException"), bi), ex);
			}
			if (component is IPropertiesHolder holder) {
				ApplyModel(holder, request.ObjectProperties);
			}
			return component;
		}
		private static void ApplyModel(IPropertiesHolder comp, IReadOnlyDictionary<string, byte[]> props) {
			var ps = comp.GetProperties();
			foreach (var (pn, pv) in props) {
				// Unknown names are only traced, but a value that fails to deserialize or set
				// aborts the build.
				var p = ps.SingleOrDefault(p => p.Name == pn);
				if (p is null) {
					System.Diagnostics.Trace.TraceWarning(Specialized.TRACE_STRINGS.PreviewRegion_NoProperty, pn, comp.GetType());
					continue;
				}
				try {
					var v = JsonPropertySerializers.DeserializeProperty(pv, p);
					p.SetValue(comp, v);
				}
				catch (Exception ex) {
					throw new ModelApplyingException(string.Format(SharedCultures.CurrentCulture, LocalizeExtension.Localize("PreviewRegion_PropertyException"), pn, comp), ex);
				}
			}
		}
	}
}
