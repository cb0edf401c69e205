namespace Pellaren.EEW.Features;

/// <summary>
/// A point on the earth, in degrees.
/// </summary>
public class Geometry(double longitude, double latitude) {
	public double Longitude { get; } = longitude;
	public double Latitude { get; } = latitude;
}
