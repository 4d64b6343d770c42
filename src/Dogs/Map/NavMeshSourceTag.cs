using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

namespace Dogs.Map
{
	/// <summary>
	/// Marks this object's mesh as a NavMesh build source of one area; FieldNavMeshBuilder gathers
	/// the live tags of its area with Collect.
	/// </summary>
	public class NavMeshSourceTag : MonoBehaviour
	{
		static readonly List<NavMeshSourceTag> s_tags = new List<NavMeshSourceTag>();

		// Tags added from code (TagToField, DungeonManager) keep this, the builder's default area.
		[SerializeField]
		private string m_area = "S";

		void OnEnable()
		{
			s_tags.Add(this);
		}

		void OnDisable()
		{
			s_tags.Remove(this);
		}

		/// <summary>
		/// Refills sources with the meshes of the enabled tags of the given area.
		/// </summary>
		public static void Collect(ref List<NavMeshBuildSource> sources, string area)
		{
			if (sources == null)
			{
				sources = new List<NavMeshBuildSource>();
			}
			sources.Clear();
			foreach (var tag in s_tags)
			{
				var filter = tag.GetComponent<MeshFilter>();
				if (tag.m_area != area || filter == null)
				{
					continue;
				}
				sources.Add(new NavMeshBuildSource
				{
					shape = NavMeshBuildSourceShape.Mesh,
					sourceObject = filter.mesh,
					transform = tag.transform.localToWorldMatrix,
					area = 0,
				});
			}
		}
	}
}
