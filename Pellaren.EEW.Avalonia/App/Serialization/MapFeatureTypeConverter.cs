/*
 * Builds one MapElementConverter from the shared generator context and two generators, and exposes
 * it through a lazily created instance.
 */
using System.Globalization;
using Pellaren.EEW.MapElement;

namespace App.Serialization {
	internal sealed class MapFeatureTypeConverter {
		static MapFeatureTypeConverter _instance;
		/// <summary>
		/// Created on first access, then reused.
		/// </summary>
		public static MapFeatureTypeConverter Instance => _instance ??= new MapFeatureTypeConverter();

		public MapElementConverter Converter { get; }

		/// <summary>
		/// Culture goes by reference, so the converter may replace the caller's value.
		/// </summary>
		public MapFeatureElement ConvertToMapFeature(object value, ref CultureInfo culture) => Converter.Convert(value, ref culture);

		/// <summary>
		/// Generators are passed in this order, primary before secondary, sharing the singleton
		/// generator context.
		/// </summary>
		public MapFeatureTypeConverter() {
			GeneratorContext context = GeneratorContext.Instance;
			IMapElementGenerator[] generators = [new PrimaryMapElementGenerator(), new SecondaryMapElementGenerator()];
			Converter = new MapElementConverter(context, Array.AsReadOnly(generators));
		}
	}
}
