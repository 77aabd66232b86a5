using System;
using System.Globalization;
using LANNOLOR.Solutions.GISManager.Common;

namespace LANNOLOR.Solutions.GISManager.Example
{
    /// <summary>
    /// Reads each argument as Well-Known Text and prints what the library measures of it.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            foreach (string wkt in args)
            {
                try
                {
                    Geometry geometry = new Geometry(wkt);
                    Console.WriteLine(string.Format(
                        CultureInfo.InvariantCulture,
                        "{0}\n  Type: {1}\n  Area: {2}\n  Length: {3}\n  Geodesic area: {4} m2\n  Geodesic length: {5} m\n  Extent: {6}",
                        geometry.ToWKT(), geometry.Type, geometry.CalculateArea(), geometry.CalculateLength(),
                        geometry.CalculateGeodesicArea(), geometry.CalculateGeodesicLength(), geometry.GetExtent()));
                }
                catch (Exception ex)
                {
                    // A text the library refuses is reported, and the next one is read.
                    Console.WriteLine("{0}\n  {1}", wkt, ex.Message);
                }
            }
        }
    }
}
