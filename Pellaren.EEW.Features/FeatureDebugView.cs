/*
 * Exposes a Feature's representation and its tag key/value pairs for a debugger view; each read of
 * Tags copies them into a new array.
 */
using System.Collections.Generic;

namespace Pellaren.EEW.Features {
	internal sealed class FeatureDebugView {
		private Feature _feature;

		public FeatureDebugView(Feature feature) {
			_feature = feature;
		}

		public object Representation => _feature.Representation;
		public KeyValuePair<TagTypeKey, object>[] Tags {
			get {
				var items = new KeyValuePair<TagTypeKey, object>[_feature.Count];
				_feature.CopyTo(items, 0);
				return items;
			}
		}
	}
}
