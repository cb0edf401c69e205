using System.Collections;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using Components;
using Pellaren.EEW.ComponentModel;
using Xunit;

namespace Pellaren.EEW.Tests.App;

public class ComponentBinderTests {
	/// <summary>
	/// FeedBuilder has a settable Path, so it is built only from a saved request and never added on
	/// its own with the default path.
	/// </summary>
	public sealed class FeedBuilder : IBuilder<string> {
		public string Path { get; set; } = "feed.txt";
		public string GetName(ref CultureInfo culture) => "Feed";
		public object Build(ref CultureInfo culture) => "feed:" + Path;
	}

	/// <summary>
	/// ClockBuilder exposes no properties, so an automatic collector builds it without a saved
	/// request.
	/// </summary>
	public sealed class ClockBuilder : IBuilder<string> {
		public IEnumerable<PropertyDescriptor> GetProperties() => [];
		public string GetName(ref CultureInfo culture) => "Clock";
		public object Build(ref CultureInfo culture) => "clock";
	}

	public sealed class BrokenBuilder : IBuilder<string> {
		public string Path { get; set; } = "";
		public string GetName(ref CultureInfo culture) => "Broken";
		public object Build(ref CultureInfo culture) => throw new InvalidOperationException("no feed");
	}

	sealed class Collector(bool automatic, params IBuilder[] builders) : IComponentCollector {
		public bool IsAutomatic => automatic;
		public IEnumerable<IBuilder> Builders => builders;
		public ObservableCollection<string> Items { get; } = [];
		public IList Components => Items;
	}

	static string TypeOf<T>() => typeof(T).AssemblyQualifiedName!;

	/// <summary>
	/// Serializes Path the way a saved request stores it; the key must match the property name the
	/// binder looks up.
	/// </summary>
	static BuildRequest Saved<T>(string path) => new(TypeOf<T>(), new Dictionary<string, byte[]> {
		["Path"] = global::App.Serialization.JsonPropertySerializers.SerializeProperty(path, TypeDescriptor.GetProperties(typeof(T))["Path"]!),
	});

	[Fact]
	public void BuildAll_builds_saved_requests_syncs_them_and_adds_settings_free_builders() {
		var collector = new Collector(true, new FeedBuilder(), new ClockBuilder());
		// A request whose type cannot be resolved is dropped from the set by BuildAll.
		HashSet<BuildRequest> requests = [Saved<FeedBuilder>("a.txt"), new("Gone.Builder, Gone", new Dictionary<string, byte[]>())];
		var binder = new ComponentBinder(collector, requests);

		binder.BuildAll();

		Assert.Equal(["feed:a.txt", "clock"], collector.Items);
		// Two requests remain: the kept feed request and the one added for the clock. The
		// unresolved one is gone.
		Assert.Equal(2, requests.Count);
		Assert.DoesNotContain(requests, r => r.Type.StartsWith("Gone", StringComparison.Ordinal));
		Assert.Contains(new BuildRequest(TypeOf<ClockBuilder>(), new Dictionary<string, byte[]>()), requests);
		// One change per built component.
		Assert.Equal(2, binder.Changes.Count);
	}

	[Fact]
	public void TryAddKey_fills_missing_builder_properties_and_rejects_a_repeat() {
		var builder = new FeedBuilder();
		var requests = new HashSet<BuildRequest>();
		var binder = new ComponentBinder(new Collector(false, builder), requests);
		var request = new BuildRequest(TypeOf<FeedBuilder>(), new Dictionary<string, byte[]>());

		// TryAddKey fills in the missing Path from the builder's current value. A second empty
		// request then becomes equal to the first, so it is refused and the set keeps one entry.
		Assert.True(binder.TryAddKey(builder, ref request));
		Assert.True(request.BuilderProperties.ContainsKey("Path"));
		var again = new BuildRequest(TypeOf<FeedBuilder>(), new Dictionary<string, byte[]>());
		Assert.False(binder.TryAddKey(builder, ref again));
		Assert.Single(requests);
	}

	[Fact]
	public void Removing_an_automatic_component_leaves_a_marker_that_stops_it_coming_back() {
		var collector = new Collector(true, new ClockBuilder());
		var requests = new HashSet<BuildRequest>();
		var binder = new ComponentBinder(collector, requests);
		binder.BuildAll();
		BuildContext? removed = null;
		binder.ComponentRemoved += (_, c) => removed = c;

		// Removing an automatic component turns its request into a removal marker. A new binder
		// over the same set therefore skips that builder.
		Assert.True(binder.RemoveComponent(binder.Changes.Single()));

		Assert.Empty(collector.Items);
		Assert.NotNull(removed);
		Assert.True(requests.Single().IsRemoval);
		var restarted = new Collector(true, new ClockBuilder());
		new ComponentBinder(restarted, requests).BuildAll();
		Assert.Empty(restarted.Items);

		// Restoring clears the marker and builds the component again.
		Assert.True(binder.RestoreComponent(binder.Changes.Single()));
		Assert.Equal(["clock"], collector.Items);
		Assert.False(requests.Single().IsRemoval);
	}

	[Fact]
	public void A_failing_build_removes_its_request() {
		var builder = new BrokenBuilder();
		var requests = new HashSet<BuildRequest> { Saved<BrokenBuilder>("x") };
		var binder = new ComponentBinder(new Collector(false, builder), requests);

		// BuildAll gathers build failures into one AggregateException. Each inner exception wraps
		// a ModelApplyingException, and the failed request leaves the set.
		var error = Assert.Throws<AggregateException>(binder.BuildAll);
		Assert.IsType<ModelApplyingException>(error.InnerExceptions.Single().InnerException);
		Assert.Empty(requests);

		var request = Saved<BrokenBuilder>("y");
		// TryAddKey throws instead and adds nothing.
		Assert.ThrowsAny<BuildException>(() => binder.TryAddKey(builder, ref request));
		Assert.Empty(requests);
	}

	/// <summary>
	/// Name and Priority take no part in equality. Property bytes compare by content, and two
	/// removal markers are equal whatever their bytes.
	/// </summary>
	[Theory]
	[InlineData(new byte[] { 1, 2 }, new byte[] { 1, 2 }, false, true)]
	[InlineData(new byte[] { 1, 2 }, new byte[] { 1, 3 }, false, false)]
	[InlineData(new byte[] { 1, 2 }, new byte[] { 9 }, true, true)]
	public void BuildRequest_equality_compares_type_flag_and_property_bytes(byte[] a, byte[] b, bool removal, bool equal) {
		var x = new BuildRequest("T", removal, new Dictionary<string, byte[]> { ["P"] = a }) { Name = "x", Priority = 1 };
		var y = new BuildRequest("T", removal, new Dictionary<string, byte[]> { ["P"] = b }) { Name = "y", Priority = 2 };
		Assert.Equal(equal, x.Equals(y));
		if (equal) Assert.Equal(x.GetHashCode(), y.GetHashCode());
		// Flipping the removal flag always makes a request unequal to itself.
		Assert.NotEqual(x, x.WithRemoval(!removal));
	}
}
