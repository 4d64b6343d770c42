/*
 * Keeps the floating name tags for dropped items. CreateDropItemNameTag clones a prefab under this
 * object and tracks the clone, and each tag reports its own destruction through DestroyCallback.
 * MenuUpdate applies one shared visibility to all tracked tags; MainMenuOpen turns it off and
 * MainMenuClose turns it back on.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Garvaren.Core;
using Dogs.Core;
using Dogs.Item;
using Dogs.Master;

namespace Garvaren.UI
{
	public class DropItemMenu : MenuSequenceBase
	{
		public override void MenuInitualize ()
		{
			// The prefab is loaded from Resources only on first use and kept for later openings.
			if (null == _dropItemTag) {
				_dropItemTag = Resources.Load<GameObject> ("DropItemNameTag");
			}
			_listDropItemTag.Clear ();
			Singleton<MenuManager>.Instance.MenuSequenceNext (this, null, null);
		}

		public override void MenuStartWait ()
		{
		}

		public override void MenuStart ()
		{
			// Tracking is reset here without destroying any tag objects.
			_listDropItemTag.Clear ();
			_visibleIcons = true;
			_updateIcons = false;
			Singleton<MenuManager>.Instance.MenuSequenceNext (this, null, null);
		}

		public override void MenuIn ()
		{
			Singleton<MenuManager>.Instance.MenuSequenceNext (this, null, null);
		}

		public override void MenuUpdate ()
		{
			// Once a tag has been created or the main menu has toggled, visibility is reapplied
			// every frame. The null check skips tags Unity has already destroyed.
			if (_updateIcons) {
				foreach (GameObject itemTag in _listDropItemTag) {
					if (null != itemTag) {
						itemTag.SetActive (_visibleIcons);
					}
				}
			}
		}

		public override void MenuEnd ()
		{
			Singleton<MenuManager>.Instance.MenuSequenceNext (this, null, null);
		}

		public override void MenuOut ()
		{
			Singleton<MenuManager>.Instance.MenuSequenceNext (this, null, null);
		}

		public override void MenuFinish ()
		{
			Singleton<MenuManager>.Instance.MenuSequenceNext (this, null, null);
		}

		public override void MenuDestroy ()
		{
			Singleton<MenuManager>.Instance.MenuSequenceNext (this, null, null);
		}

		public void CreateDropItemNameTag (GameObject targetObj, ItemEntity itemEntity)
		{
			GameObject itemTag = Instantiate (_dropItemTag, this.gameObject.transform);
			
			string showText = itemEntity.PublicName;
			if (itemEntity.ItemType == ItemType.MONEY) {
				// Money shows its count instead of its name; for example, a count of 150 gives "
				// 150G".
				showText = " " + itemEntity.Count + "G";
			}
			
			// DestroyCallback is handed to the tag so it can remove itself from the list when
			// destroyed.
			itemTag.GetComponent<DropItemNameTag> ().Initialize (targetObj, itemEntity.ItemId, showText, itemEntity.ItemType, itemEntity.Categoly, itemEntity.GetModTotalScore (), DestroyCallback);
			_updateIcons = true;
			_listDropItemTag.Add (itemTag);
		}

		private void CancelCallBack (int id)
		{
		}

		private void DecideCallBack (int id)
		{
		}

		public override void MainMenuOpen ()
		{
			_updateIcons = true;
			_visibleIcons = false;
		}

		public override void MainMenuClose ()
		{
			_updateIcons = true;
			_visibleIcons = true;
		}

		private void DestroyCallback (GameObject obj)
		{
			if (_listDropItemTag.Contains (obj)) {
				_listDropItemTag.Remove (obj);
			}
		}

		private List<GameObject> _listDropItemTag = new List<GameObject>();
		private bool _visibleIcons = true;
		private GameObject _dropItemTag;
		private bool _updateIcons;
	}
}
