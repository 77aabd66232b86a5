namespace LANNOLOR.Solutions.GISManager.Interfaces
{
	/// <summary>
	/// The coordinate systems that the library's caller hands to CoordinateSystemConverter.
	/// </summary>
	public interface ICoordinateSystemList
	{
		int Count { get; }
		ICoordinateSystem this[int index] { get; }
	}
}
