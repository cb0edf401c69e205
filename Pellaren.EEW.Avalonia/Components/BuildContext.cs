/*
 * Immutable holder for an arbitrary state object, a builder and the request it serves; the
 * constructor stores each argument as given and exposes them read-only.
 */
namespace Components {
	internal sealed class BuildContext {
		private readonly object state;
		private readonly Pellaren.EEW.IBuilder builder;
		private readonly BuildRequest descriptor;
		public object State => state;
		public Pellaren.EEW.IBuilder Builder => builder;
		public BuildRequest Descriptor => descriptor;
		public BuildContext(object state, Pellaren.EEW.IBuilder builder, BuildRequest descriptor) {
			this.state = state;
			this.builder = builder;
			this.descriptor = descriptor;
		}
	}
}
