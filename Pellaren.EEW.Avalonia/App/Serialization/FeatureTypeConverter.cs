/*
 * Holds one shared TypeGeneratorConverter<Feature>, created on first access to Instance, and
 * forwards conversions to it, passing the culture by reference.
 */
using System.Globalization;
using Pellaren.EEW.Features;

namespace App.Serialization {
	internal sealed class FeatureTypeConverter {
		static FeatureTypeConverter _instance;
		public static FeatureTypeConverter Instance => _instance ??= new FeatureTypeConverter();

		public TypeGeneratorConverter<Feature> Converter { get; }

		public Feature ConvertToFeature(object value, ref CultureInfo culture) => Converter.Convert(value, ref culture);

		public FeatureTypeConverter() {
			Converter = new TypeGeneratorConverter<Feature>();
		}
	}
}
