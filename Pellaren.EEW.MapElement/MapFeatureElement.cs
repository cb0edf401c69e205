namespace Pellaren.EEW.MapElement;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Pellaren.EEW.Features;
using SkiaSharp;

/// <summary>
/// Represents a feature element.
/// </summary>
public abstract class MapFeatureElement(Feature feature) : IDisposable
{
	private Feature m_feature = feature;

	private bool _compositeScopeCreated;
	private CompositeMapFeatureRendererScope? m_compositeScope;

	/// <summary>
	/// Gets the location bounding box.
	/// </summary>
	public abstract SKRect? AABB { get; }

	/// <summary>
	/// Gets the feature renderers.
	/// </summary>
	public abstract IEnumerable<MapFeatureRenderer> Renderers { get; }

	/// <summary>
	/// Held weakly so a child does not keep its parent alive. Parent reads null once the parent is
	/// collected.
	/// </summary>
	private WeakReference<MapFeatureElement>? m_parent;

	/// <summary>
	/// Gets the feature.
	/// </summary>
	public Feature Feature { get { return m_feature; } }
	/// <summary>
	/// Gets the geometry feature.
	/// </summary>
	public virtual Feature GeometryFeature { get { return m_feature.GetFeatureOfRepresentation(out Geometry? _); } }

	/// <summary>
	/// Tests whether the specified point is inside the bounding box.
	/// </summary>
	/// <param name="point">The tested point.</param>
	/// <param name="scale">The map view scale.</param>
	/// <returns>Whether the specified point is inside the bounding box.</returns>
	public virtual bool HitTest(SKPoint point, float scale)
	{
		if (AABB is not SKRect rect) return false;
		// Tolerance grows with scale: at scale 500 the box widens by 2 on each side.
		float radius = scale * 0.004f;
		rect.Inflate(radius, radius);
		return rect.Contains(point);
	}

	/// <summary>
	/// Gets the renderer scopes affecting this element and its child elements.
	/// </summary>
	public virtual IReadOnlyList<IMapFeatureRendererScope> RendererScopes { get; } = [];
	/// <summary>
	/// Gets the scopes added to this element from outside, entered before <see cref="RendererScopes"/>.
	/// </summary>
	public Collection<IMapFeatureRendererScope> Scopes { get; } = [];
	internal CompositeMapFeatureRendererScope? CompositeScope {
		get {
			// Computed once on first access and cached, so later changes to Scopes or
			// Parent are not reflected. The result is null when neither this element nor any
			// ancestor has scopes.
			if (!_compositeScopeCreated) {
				var parentScope = Parent?.CompositeScope;
				// With no scopes of its own, the element reuses its parent's composite instead of
				// adding an empty layer.
				if (RendererScopes.Count == 0 && Scopes.Count == 0) m_compositeScope = parentScope;
				else m_compositeScope = new(RendererScopes, Scopes, parentScope);
				_compositeScopeCreated = true;
			}
			return m_compositeScope;
		}
	}

	/// <summary>
	/// Gets or sets the parent element.
	/// </summary>
	/// <exception cref="InvalidOperationException">The parent element has already been set.</exception>
	public virtual MapFeatureElement? Parent {
		get {
			if (m_parent is null) return null;
			return m_parent.TryGetTarget(out var parent) ? parent : null;
		}
		internal set {
			// A parent can be set only once. Setting null clears it and allows a new parent.
			if (m_parent is not null && value is not null) throw new InvalidOperationException("Duplicate map feature element.");
			m_parent = value is not null ? new(value) : null;
		}
	}

	protected internal virtual void Init() { }

	/// <inheritdoc/>
	public void Dispose() {
		Dispose(true);
		GC.SuppressFinalize(this);
	}
	/// <inheritdoc cref="System.IDisposable.Dispose()"/>
	protected virtual void Dispose(bool disposing) {
		if (disposing) {
			DisposeRenderers();
		}
	}

	/// <summary>
	/// Disposes all renderers.
	/// </summary>
	protected void DisposeRenderers() {
		foreach (var renderer in Renderers) {
			if (renderer is IDisposable disposable) disposable.Dispose();
		}
		// Only this element's own scopes are disposed; extra and parent scopes are left alone.
		foreach (var scope in RendererScopes) {
			if (scope is IDisposable disposable) disposable.Dispose();
		}
	}
}
