/*
 * Waits for the DunGen tile on this object to report its trigger volume ready, then caches the
 * object's Collider. Without a tile the component disables itself and Collider stays null.
 */
using Garvaren.Core;
using System.Collections;
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// ワールドに配置された部屋情報
/// </summary>
public class Room : GetableAllEnabled<Room>
{
	private Collider m_collider;
	public Collider Collider { get { return m_collider; } }

	// DunGen生成を待ってから更新する
	private IEnumerator Start()
	{
		DunGen.Tile tile = GetComponent<DunGen.Tile>();
		if (tile == null)
		{
			enabled = false;
			yield break;
		}

		while (!tile.IsTriggerVolumeReady()) yield return null;

		m_collider = GetComponent<Collider>();
	}
}
