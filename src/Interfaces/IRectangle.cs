/*
 * A rectangle given by its four corners that can be made empty and grown to include a point.
 */
namespace LANNOLOR.Solutions.GISManager.Interfaces
{
	public interface IRectangle
	{
		IPoint LowerLeftPoint { get; }
		IPoint LowerRightPoint { get; }
		IPoint UpperLeftPoint { get; }
		IPoint UpperRightPoint { get; }
		bool IsEmpty();
		void SetEmpty();
		void ExpandToInclude(double x, double y);
	}
}
