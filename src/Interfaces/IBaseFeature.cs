/*
 * A feature: an identifier, attribute values reached by name or index, and one geometry.
 */
namespace LANNOLOR.Solutions.GISManager.Interfaces
{
	public interface IBaseFeature
	{
		object Id { get; set; }
		object[] AttributeValues { get; }
		IGeometry Geometry { get; set; }
		object this[string attributeName] { get; set; }
		object this[int index] { get; set; }
	}
}
