/*
 * Debug panel that lists every human entity and lets the user toggle each one in or out of the
 * party. Open shows the panel's first child and rebuilds the entity list and the party list from
 * the GameManager singleton. It then places the shared MenuCursor on the first entity item, so at
 * least one entity must exist. Each entity item is chained Up/Down to its neighbours and carries
 * focus and decide listeners. Deciding changes membership, recomputes the leader, relocates field
 * behaviours and rebuilds the party list, whose items are display only.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

namespace Pritavex.DebugMenu
{
    public class DebugPartyMenu : Pritavex.Core.Singleton<DebugPartyMenu>
    {
        [SerializeField] private Pritavex.UI.FollowSelectedNode _pcEntityList;
        [SerializeField] private Pritavex.UI.FollowSelectedNode _partyMemberList;

        //要素のベースにする
        [SerializeField] private Pritavex.UI.MenuCursorTarget _prefabItem;

        //外部から呼ばれるもの
        public void Open()
        {
            transform.GetChild(0).gameObject.SetActive(true);
            RefreshPcEntityList();
            RefreshPartyMemberList();
            Pritavex.Core.Singleton<Pritavex.UI.MenuCursor>.Instance.ResetCurrent(_pcEntityList.transform.GetChild(0).GetComponent<Pritavex.UI.MenuCursorTarget>());
        }

        //外部から呼ばれるもの
        public void Close()
        {
            transform.GetChild(0).gameObject.SetActive(false);
        }

        private void ClearItemList(Pritavex.UI.FollowSelectedNode list)
        {
            // Children are destroyed from the last index down so the remaining indices stay valid;
            // DestroyImmediate removes them at once, so items added right after are not counted
            // alongside the old ones.
            for (int build = list.transform.childCount; build > 0; build--)
            {
                Object.DestroyImmediate(list.transform.GetChild(build - 1).gameObject);
            }
        }

        private void RefreshPcEntityList()
        {
            ClearItemList(_pcEntityList);
            var pcEntityList = Pritavex.Core.Singleton<Pritavex.Core.GameManager>.Instance.GetAllHumanEntities(false);

            Pritavex.UI.MenuCursorTarget firstItem = null;
            Pritavex.UI.MenuCursorTarget preItem = null;
            foreach (var pcEntity in pcEntityList)
            {
                var newItem = Instantiate(_prefabItem).GetComponent<Pritavex.UI.MenuCursorTarget>();
                newItem.transform.Find("Text").GetComponent<Text>().text = pcEntity.EntityId;
                newItem.transform.SetParent(_pcEntityList.transform);
                // SetParent keeps world scale by default, so the local scale is reset to one to
                // match the prefab size under the list.
                newItem.transform.localScale = Vector3.one;

                //上下の関係
                if (firstItem == null)
                {
                    firstItem = newItem;
                }

                // Builds a vertical chain: item n gets Up = item n-1 and item n-1 gets Down = item
                // n, leaving the first item without Up and the last without Down.
                if (preItem != null)
                {
                    newItem.Up = preItem;
                    preItem.Down = newItem;
                }
                preItem = newItem;
                newItem.OnFocus.AddListener((cursor) => OnFocusPcEntity(cursor));
                // Each lambda captures its own loop entity, so deciding an item acts on the entity
                // shown on it.
                newItem.OnDecide.AddListener((cursor) => OnDecidePcEntity(pcEntity));
            }
        }

        private void RefreshPartyMemberList()
        {
            ClearItemList(_partyMemberList);
            var partyMemberList = new Pritavex.Character.HumanEntity[3];

            // The party has three slots read in order; reading stops at the first empty slot, so
            // with members in slots 0 and 1 and slot 2 null, two items are shown.
            for (int build = 0; build < 3; build++)
            {
                partyMemberList[build] = Pritavex.Core.Singleton<Pritavex.Core.GameManager>.Instance.GetPartyMenber(build);
                if (partyMemberList[build] == null)
                {
                    break;
                }
                var newItem = Instantiate(_prefabItem).GetComponent<Pritavex.UI.MenuCursorTarget>();
                newItem.transform.Find("Text").GetComponent<Text>().text = partyMemberList[build].EntityId;
                newItem.transform.SetParent(_partyMemberList.transform);
                newItem.transform.localScale = Vector3.one;
            }
        }

        private void OnFocusPcEntity(Pritavex.UI.MenuCursorTarget cursor)
        {
            _pcEntityList.Scroll(cursor.transform.GetSiblingIndex());
        }

        private void OnDecidePcEntity(Pritavex.Character.HumanEntity entity)
        {
            // The entity with id PC000 is never added or removed through this menu.
            if (entity.EntityId == "PC000")
            {
                return;
            }
            // Membership in GetAllPartyMembers(true) decides the direction: absent entities join,
            // present ones leave.
            if (!Pritavex.Core.Singleton<Pritavex.Core.GameManager>.Instance.GetAllPartyMembers(true).Contains(entity))
            {
                Pritavex.Core.Singleton<Pritavex.Core.GameManager>.Instance.AddPartyMember(entity.EntityId);
                entity.LastSceneName = Pritavex.Core.Singleton<Pritavex.Core.MapJumpManager>.Instance.CurrentSceneName;
                // A joining member is placed in the current scene two units along x from the
                // leader's last position with the leader's rotation, e.g. leader at (10,0,4) gives
                // (12,0,4); a ridden vehicle goes five units along, at (15,0,4).
                entity.LastPosition = Pritavex.Core.Singleton<Pritavex.Core.GameManager>.Instance.GetLeaderHumanEntity(false).LastPosition + new Vector3(2, 0, 0);
                entity.LastRotation = Pritavex.Core.Singleton<Pritavex.Core.GameManager>.Instance.GetLeaderHumanEntity(false).LastRotation;

                if (entity.IsRiding)
                {
                    var vehicle = entity.GetVehicle();
                    vehicle.LastSceneName = Pritavex.Core.Singleton<Pritavex.Core.MapJumpManager>.Instance.CurrentSceneName;
                    vehicle.LastPosition = Pritavex.Core.Singleton<Pritavex.Core.GameManager>.Instance.GetLeaderHumanEntity(false).LastPosition + new Vector3(5, 0, 0);
                    vehicle.LastRotation = Pritavex.Core.Singleton<Pritavex.Core.GameManager>.Instance.GetLeaderHumanEntity(false).LastRotation;
                }
            }
            else
            {
                Pritavex.Core.Singleton<Pritavex.Core.GameManager>.Instance.LeavePartyMember(entity.EntityId);
            }

            // Only the party list is rebuilt; the entity list items, and the cursor on them, stay
            // in place.
            Pritavex.Core.Singleton<Pritavex.Core.GameManager>.Instance.AutoUpdateLeader(-1, false);
            Pritavex.Map.FieldController.Instance.RelocateSceneBehaviors(null);
            RefreshPartyMemberList();
        }
    }
}
