/*
 * A point with X, Y and Z that can be compared with another.
 */
namespace LANNOLOR.Solutions.GISManager.Interfaces
{
	public interface IPoint
	{
		double X { get; set; }
		double Y { get; set; }
		double Z { get; set; }
		bool Equals(IPoint other);
	}
}
