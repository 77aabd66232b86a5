/*
 * Wraps a geometry kept only as its well-known binary bytes and answers geometry questions from
 * them. Type and emptiness are read straight from the bytes through static helpers on Geometry.
 * Area, length, extent and WKT output each build a temporary Geometry from the bytes and drop it
 * after one call, so repeated calls parse the bytes again each time. FromWKT goes the other way:
 * it parses text into a temporary Geometry and keeps only its bytes.
 */
using System;
using LANNOLOR.Solutions.GISManager.Common;
using Interfaces=LANNOLOR.Solutions.GISManager.Interfaces;

namespace LANNOLOR.Solutions.GISManager.Common
{
	public class CompactGeometry : Interfaces.IGeometry
	{
		private byte[] _wkb;

		public CompactGeometry()
		{
			// A new instance holds the bytes of a geometry collection with no members rather than
			// a null array.
			_SetEmpty();
		}

		public CompactGeometry(Byte[] wellKnownBinary)
		{
			// The array reference is kept as given, so later changes by the caller to that array
			// show up here.
			_wkb = wellKnownBinary;
		}
		
		public byte[] WellKnownBinary
		{
			get { return _wkb; }
			set { _wkb = value; }
		}

		#region Implementation of IGeometry

		public Interfaces.GeometryType Type
		{
			get { return Geometry._ExtractType(_wkb); }
		}
		public bool IsEmpty()
		{
			return Geometry._IsEmpty(_wkb);
		}
		public bool IsLine
		{
			get
			{
				// Plain, Z, M and ZM forms of single and multi line strings all count; any other
				// type gives false.
				switch (Type)
				{
					case Interfaces.GeometryType.LineString:
					case Interfaces.GeometryType.LineStringZ:
					case Interfaces.GeometryType.LineStringM:
					case Interfaces.GeometryType.LineStringZM:
					case Interfaces.GeometryType.MultiLineString:
					case Interfaces.GeometryType.MultiLineStringZ:
					case Interfaces.GeometryType.MultiLineStringM:
					case Interfaces.GeometryType.MultiLineStringZM:
						return true;
					default:
						return false;
				}
			}
		}

		public bool IsPoint
		{
			get
			{
				switch (Type)
				{
					case Interfaces.GeometryType.Point:
					case Interfaces.GeometryType.PointZ:
					case Interfaces.GeometryType.PointM:
					case Interfaces.GeometryType.PointZM:
					case Interfaces.GeometryType.MultiPoint:
					case Interfaces.GeometryType.MultiPointZ:
					case Interfaces.GeometryType.MultiPointM:
					case Interfaces.GeometryType.MultiPointZM:
						return true;
					default:
						return false;
				}
			}
		}

		public bool IsPolygon
		{
			get
			{
				switch (Type)
				{
					case Interfaces.GeometryType.Polygon:
					case Interfaces.GeometryType.PolygonZ:
					case Interfaces.GeometryType.PolygonM:
					case Interfaces.GeometryType.PolygonZM:
					case Interfaces.GeometryType.MultiPolygon:
					case Interfaces.GeometryType.MultiPolygonZ:
					case Interfaces.GeometryType.MultiPolygonM:
					case Interfaces.GeometryType.MultiPolygonZM:
						return true;
					default:
						return false;
				}
			}
		}

		public double CalculateArea()
		{
			Geometry g = new Geometry(WellKnownBinary);
			return g.CalculateArea();
		}

		public double CalculateGeodesicArea()
		{
			Geometry g = new Geometry(WellKnownBinary);
			return g.CalculateGeodesicArea();
		}

		public double CalculateLength()
		{

			Geometry g = new Geometry(WellKnownBinary);
			return g.CalculateLength();
		}

		public double CalculateGeodesicLength()
		{
			Geometry g = new Geometry(WellKnownBinary);
			return g.CalculateGeodesicLength();
		}

		public Interfaces.IRectangle GetExtent()
		{
			Geometry g = new Geometry(WellKnownBinary);
			return g.GetExtent();
		}

		public void FromWKT(string wkt)
		{
			Geometry g = new Geometry();
			g.FromWKT(wkt);
			// If parsing throws, this assignment is never reached and the previous bytes are kept.
			WellKnownBinary = g.WellKnownBinary;
		}

		public string ToWKT()
		{
			Geometry g = new Geometry(WellKnownBinary);
			return g.ToWKT();
		}
		#endregion
		private void _SetEmpty()
		{
			WellKnownGeometryCollection geom = new WellKnownGeometryCollection(new WellKnownGeometry[] {});
			_wkb = geom.ToBinary();
		}
	}
}
