namespace LANNOLOR.Solutions.GISManager.Interfaces
{
	/// <summary>
	/// A coordinate system; the library's caller implements it.
	/// </summary>
	public interface ICoordinateSystem
	{
		string Name { get; }
	}
}
