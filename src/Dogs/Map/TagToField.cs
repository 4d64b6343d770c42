/*
 * Walks the m_root hierarchy depth-first and adds a NavMeshSourceTag to each object on the
 * Collision_Field layer; it runs through the static Run or the Execute context menu.
 */
using UnityEngine;
using UnityEngine.AI;
using Garvaren.Core;

namespace Dogs.Map
{
	public class TagToField : Singleton<TagToField>
	{
		[SerializeField]
		private Transform m_root;

		public static void Run ()
		{
			var instance = GameObject.FindObjectOfType<TagToField>();
			if (instance != null)
			{
				instance.Execute ();
			} else
			{
				// Run only logs an error when no instance is in the scene.
				Debug.LogError ("TagToField not found.");
			}
		}

		[ContextMenu("Execute")]
		public void Execute ()
		{
			if (m_root != null)
			{
				AddTag(m_root);
			}
		}

		private static void AddTag (Transform p)
		{
			if (p.gameObject.layer == LayerMask.NameToLayer ("Collision_Field"))
			{
				p.gameObject.AddComponent<NavMeshSourceTag> ();
			}
			foreach (Transform child in p)
			{
				AddTag (child);
			}
		}
	} // end class
} // end namespace
