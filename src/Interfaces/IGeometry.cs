/*
 * A geometry held as Well-Known Binary, with type tests, planar and geodesic measures, extent and
 * text conversion.
 */
namespace LANNOLOR.Solutions.GISManager.Interfaces
{
	public interface IGeometry
	{
		byte[] WellKnownBinary { get; }
		GeometryType Type { get; }
		bool IsEmpty();
		bool IsLine { get; }
		bool IsPoint { get; }
		bool IsPolygon { get; }
		double CalculateArea();
		double CalculateGeodesicArea();
		double CalculateLength();
		double CalculateGeodesicLength();
		IRectangle GetExtent();
		void FromWKT(string wkt);
		string ToWKT();
	}
}
