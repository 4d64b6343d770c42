using UnityEngine;
using UnityEngine.AI;

namespace Dogs.Map
{
	/// <summary>
	/// The minimap's 3D map: registers with DungeonManager, and on Initialize copies the baked
	/// NavMesh triangles into its MeshFilter.
	/// </summary>
	public class RenderNavMesh : MonoBehaviour
	{
		void Awake()
		{
			DungeonManager.SetRenderNavMesh(this);
		}

		public void Initialize()
		{
			var triangulation = NavMesh.CalculateTriangulation();
			var mesh = new Mesh();
			mesh.vertices = triangulation.vertices;
			mesh.triangles = triangulation.indices;
			mesh.RecalculateNormals();
			GetComponent<MeshFilter>().mesh = mesh;
		}
	}
}
