using System.Globalization;
using Generators;

namespace Generators {
	/// <summary>Generators by key; the one registered last for a key is used.</summary>
	public abstract class GeneratorRegistry<TKey, TGen, TOut> where TKey : notnull where TGen : class {
		readonly Dictionary<TKey, List<TGen>> _generators = [];

		protected abstract TKey GetKey(TGen generator);

		public void Register(TGen generator) {
			lock (_generators) {
				var key = GetKey(generator);
				if (!_generators.TryGetValue(key, out var list)) _generators.Add(key, list = []);
				list.Add(generator);
			}
		}

		public bool Unregister(TGen generator) {
			lock (_generators) {
				var key = GetKey(generator);
				if (!_generators.TryGetValue(key, out var list) || !list.Remove(generator)) return false;
				if (list.Count == 0) _generators.Remove(key);
				return true;
			}
		}

		public void Add(TGen generator) => Register(generator);
		public bool Remove(TGen generator) => Unregister(generator);

		protected TGen? Find(TKey key) {
			lock (_generators) return _generators.TryGetValue(key, out var list) ? list[^1] : null;
		}
	}
}

namespace App.Serialization {
	/// <summary>Converts an object with the generator registered for its type, a base type or an interface of it.</summary>
	public sealed class TypeGeneratorConverter<T> : GeneratorRegistry<Type, IGenerator<T>, T> {
		/// <summary>Handed to every generator.</summary>
		public object? Context { get; set; }

		protected override Type GetKey(IGenerator<T> generator) => generator.SourceType;

		/// <summary>The default of <typeparamref name="T"/> when no generator takes the object's type.</summary>
		public T? Convert(object value, ref CultureInfo culture) {
			var type = value.GetType();
			for (var t = type; t != null; t = t.BaseType) {
				if (Find(t) is { } g) return g.Generate(value, Context, ref culture);
			}
			foreach (var i in type.GetInterfaces()) {
				if (Find(i) is { } g) return g.Generate(value, Context, ref culture);
			}
			return default;
		}
	}
}
