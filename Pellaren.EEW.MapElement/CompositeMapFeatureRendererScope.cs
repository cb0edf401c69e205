/*
 * Wraps drawing of a renderer in a chain of scopes. It enters the base chain first, then the extra
 * scopes, then the main scopes, and each scope is entered only when its Filter accepts the
 * renderer. The filter results are cached, so a repeat EnterScope whose results match across the
 * whole chain returns false without touching the canvas. Otherwise it exits the previous scopes
 * before entering again.
 */
using System.Collections.Generic;

namespace Pellaren.EEW.MapElement {
	internal class CompositeMapFeatureRendererScope {
		bool _hasEntered;
		readonly IReadOnlyList<IMapFeatureRendererScope> _rendererScopes;
		readonly IReadOnlyList<IMapFeatureRendererScope> _extraRendererScopes;
		readonly bool[] _filterResults;
		readonly bool[] _extraFilterResults;
		readonly CompositeMapFeatureRendererScope _baseScope;

		internal CompositeMapFeatureRendererScope(
			IReadOnlyList<IMapFeatureRendererScope> rendererScopes,
			IReadOnlyList<IMapFeatureRendererScope> extraRendererScopes,
			CompositeMapFeatureRendererScope baseScope
		) {
			_rendererScopes = rendererScopes;
			_extraRendererScopes = extraRendererScopes;
			_filterResults = new bool[rendererScopes.Count];
			_extraFilterResults = new bool[extraRendererScopes.Count];
			_baseScope = baseScope;
		}

		public bool EnterScope(SkiaSharp.SKCanvas canvas, MapFeatureRenderer renderer) {
			if (_hasEntered) {
				// When every cached filter result still matches, the entered scopes stay as they
				// are.
				if (!IsFilterResultChanged(renderer)) {
					return false;
				}
				ExitScope(canvas);
			}
			_hasEntered = true;
			// Entering the base chain first means its scopes enclose this level's scopes. Its
			// dynamic flag seeds the result.
			var dynamic = _baseScope?.EnterScope(canvas, renderer) ?? false;
			for (int i = 0; i < _extraRendererScopes.Count; ++i) {
				var scope = _extraRendererScopes[i];
				// The assignment records the filter result, which later lets ExitScope and
				// IsFilterResultChanged act on just the scopes that were entered.
				if (_extraFilterResults[i] = scope.Filter(renderer)) {
					scope.EnterScope(canvas);
					if (scope.IsDynamic) dynamic = true;
				}
			}
			for (int i = 0; i < _rendererScopes.Count; ++i) {
				var scope = _rendererScopes[i];
				if (_filterResults[i] = scope.Filter(renderer)) {
					scope.EnterScope(canvas);
					if (scope.IsDynamic) dynamic = true;
				}
			}
			return dynamic;
		}
		bool IsFilterResultChanged(MapFeatureRenderer renderer) {
			// The check walks up the base chain before comparing this level's own cached results.
			if (_baseScope?.IsFilterResultChanged(renderer) ?? false) {
				return true;
			}
			for (int i = 0; i < _extraRendererScopes.Count; ++i) {
				var scope = _extraRendererScopes[i];
				if (_extraFilterResults[i] != scope.Filter(renderer)) {
					return true;
				}
			}
			for (int i = 0; i < _rendererScopes.Count; ++i) {
				var scope = _rendererScopes[i];
				if (_filterResults[i] != scope.Filter(renderer)) {
					return true;
				}
			}
			return false;
		}

		public void ExitScope(SkiaSharp.SKCanvas canvas) {
			// Scopes are exited in reverse order of entry, with the base chain exited last.
			for (int i = _rendererScopes.Count - 1; i >= 0; --i)
				if (_filterResults[i]) _rendererScopes[i].ExitScope(canvas);
			for (int i = _extraRendererScopes.Count - 1; i >= 0; --i)
				if (_extraFilterResults[i]) _extraRendererScopes[i].ExitScope(canvas);
			_baseScope?.ExitScope(canvas);
			_hasEntered = false;
		}
	}
}
