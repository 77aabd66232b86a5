namespace LANNOLOR.Solutions.GISManager.Interfaces
{
	/// <summary>
	/// Geometry types; each value is the type code of the Well-Known Binary encoding.
	/// </summary>
	public enum GeometryType
	{
		Unknown = 0,
		Point = 1,
		LineString = 2,
		Polygon = 3,
		MultiPoint = 4,
		MultiLineString = 5,
		MultiPolygon = 6,
		GeometryCollection = 7,
		PointZ = 1001,
		LineStringZ = 1002,
		PolygonZ = 1003,
		MultiPointZ = 1004,
		MultiLineStringZ = 1005,
		MultiPolygonZ = 1006,
		PointM = 2001,
		LineStringM = 2002,
		PolygonM = 2003,
		MultiPointM = 2004,
		MultiLineStringM = 2005,
		MultiPolygonM = 2006,
		PointZM = 3001,
		LineStringZM = 3002,
		PolygonZM = 3003,
		MultiPointZM = 3004,
		MultiLineStringZM = 3005,
		MultiPolygonZM = 3006
	}
}
