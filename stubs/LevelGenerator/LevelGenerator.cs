// Stand-in for the Level Generator plug-in (LevelGenerator.Scripts): a generator with no sections to place.
using UnityEngine;

namespace LevelGenerator.Scripts
{
	public class LevelGenerator : MonoBehaviour
	{
		/// <summary>Generation runs here in the plug-in; the stand-in level has no sections, so it places nothing.</summary>
		protected void Start()
		{
		}
	}
}

namespace LevelGenerator.Scripts.Grid
{
	/// <summary>The project only imports this namespace; nothing in it is called.</summary>
	public static class GridSettings { }
}

namespace LevelGenerator.Scripts.Utilities
{
	/// <summary>The project only imports this namespace; nothing in it is called.</summary>
	public static class Extensions { }
}
