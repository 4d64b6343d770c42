/*
 * Handles stairs interaction. Start waits for master data, GameManager and player 0's object, then
 * toggles objects by last floor. Its collider, and with it the minimap marker, is enabled only for
 * down stairs on a floor that is not the last. OnInteract opens a confirm dialog by stairs type:
 * yes moves down or up a floor, and no does nothing.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using Garvaren.Core;
using Garvaren.UI;
using Dogs.UI;
using Dogs.Core;

namespace Dogs.Map
{
	public class Stairs : MonoBehaviour
	{
		[SerializeField]
		private StairsType m_type;

		[SerializeField]
		private Collider m_collider;

		[SerializeField]
		private GameObject[] m_onlyLastFloor;

		[SerializeField]
		private GameObject[] m_onlyNotLastFloor;

		private IEnumerator Start()
		{
			yield return new WaitUntil(()=> { return MasterManagerBase.IsLoaded(); });
			yield return new WaitUntil(()=> { return GameManager.IsReady(); });
			yield return new WaitUntil(()=> { return GameManager.GetPlayerGameObject(0) != null; });

			var lastFloor = DungeonManager.IsLastFloor();
			foreach (GameObject go in m_onlyLastFloor)
			{
				go.SetActive(lastFloor);
			}
			foreach (GameObject go in m_onlyNotLastFloor)
			{
				go.SetActive(!lastFloor);
			}

			if (m_collider != null)
			{
				// Down stairs on a floor that is not the last are enabled; up stairs are always
				// disabled, and the last floor disables both.
				m_collider.enabled = !lastFloor && (m_type == StairsType.DOWN);
			}

			if (m_collider.enabled)
			{
				MiniMapController.AddStairsMarker(this.gameObject);
			}
		}

		enum StairsType
		{
			DOWN,
			UP,
		}

		public void OnInteract()
		{
			switch (m_type)
			{
				case StairsType.DOWN:
					// Down passes "MUTE" where up passes "CURSOR_DECIDE", and DownStairs plays the
					// STAIR_DOWN sound itself.
					MenuManager.Instance.DialogOpen(Dogs.Core.MasterManager.MessageTexts.Find("DUNGEON_STAIR_DOWN_DIALOG").Text, DownStairs, DialogCallBackNO, "MUTE", "CURSOR_CANCEL");
					break;

				case StairsType.UP:
					MenuManager.Instance.DialogOpen(Dogs.Core.MasterManager.MessageTexts.Find("DUNGEON_STAIR_UP_DIALOG").Text, UpStairs, DialogCallBackNO, "CURSOR_DECIDE", "CURSOR_CANCEL");
					break;

				default:
					// Reached only by a value outside DOWN and UP, such as one cast from an int.
					throw new System.NotImplementedException(string.Format("m_type={0}", m_type));
			}
		}

		private void DialogCallBackNO()
		{

		}

		private void DownStairs()
		{
			SoundManager.Instance.PlaySe("STAIR_DOWN", SoundManager.SeType.COMMON);
			MenuManager.Instance.GotoDownFloor();
		}

		private void UpStairs()
		{
			MenuManager.Instance.GotoUpFloor();
		}
	}
}
