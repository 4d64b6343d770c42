/*
 * Ground surface material codes; NONE is 0, the default.
 */
namespace Pritavex.Map
{
	public enum GrandMaterial
	{
		NONE = 0,

		DEBRIS = 1,

		METAL = 2,

		SAND = 3,

		SOIL = 4,

		STONE = 5,

		WATER = 6,

		CARPET = 7,
	}
}
