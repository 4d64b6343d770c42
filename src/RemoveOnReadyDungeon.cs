/*
 * Waits until the game is ready, dungeon generation has finished and player 0 exists. It then
 * destroys every object under the "Dungeon" object or the player, roots included, whose lowercased
 * name contains any configured string.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Dogs.Map;
using Dogs.Core;

public class RemoveOnReadyDungeon : MonoBehaviour {
	private List<GameObject> m_targets = new List<GameObject>();
	[SerializeField]
	private string[]	m_names;

	private IEnumerator Start () {

		yield return new WaitUntil(() => GameManager.IsReady());

		GameObject			obj			= GameObject.FindGameObjectWithTag(Const.TAG_DUNGEON_MANAGER);
		DungeonManager		manager		= obj.GetComponent<DungeonManager>();
        yield return new WaitUntil(() => manager.IsGenerationCompleted());
        yield return new WaitUntil(() => GameManager.GetPlayerGameObject(0) != null);

        Transform			level		= GameObject.Find("Dungeon").transform;
        Transform			player		= GameManager.GetPlayerGameObject(0).transform;

        foreach (string row in m_names)
		{
			Find(level, row);
			Find(player, row);
		}

		foreach (GameObject row in m_targets)
		{
			if (row != null)
			{
				Destroy(row);
			}
		}
	}

	private void Find(Transform p, string name)
	{
		foreach (Transform child in p)
		{
			Find(child, name);
		}
		// Only the object's name is lowercased, so an entry such as "Torch" never matches
		// "wall_torch"; entries must be written in lower case.
		if (p.gameObject.name.ToLower().IndexOf(name) >= 0)
		{
			m_targets.Add(p.gameObject);
		}
	}
}
