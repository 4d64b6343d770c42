/*
 * A debug menu that lists every character master record beside the human entities now in the game,
 * and creates an entity from a master record on demand. Open rebuilds both lists and places the
 * cursor on the first master row. Deciding a master row searches the existing entities for one
 * whose EntityId equals the record's PcId. Only if none matches is a new HumanEntity created,
 * joined to GameManager and the entity list rebuilt, so deciding the same record twice adds just
 * one entity. Master rows are linked Up/Down for cursor navigation, while entity rows are
 * display-only with no links or listeners.
 */
using Pritavex.Character;
using Pritavex.Core;
using Pritavex.Master;
using Pritavex.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Pritavex.DebugMenu
{
    /// <summary>
    /// ƒLƒƒƒ‰ˆê——ƒƒjƒ…[
    /// </summary>
    public class DebugCharaMenu : Singleton<DebugCharaMenu>
    {
        #region SerializeField

        [SerializeField]
        private FollowSelectedNode _pcMasterList = default;
        [SerializeField]
        private FollowSelectedNode _pcEntityList = default;

        [SerializeField]
        private MenuCursorTarget _prefabItem = default;

        #endregion SerializeField

        #region Serialized method

        /// <summary>
        /// ƒƒjƒ…[‚ğŠJ‚­B
        /// </summary>
        public void Open()
        {
            transform.GetChild(0).gameObject.SetActive(true);

            RefreshPcMasterList();
            RefreshPcEntityList();

            // Requires at least one master record, because it reads child 0 of the rebuilt list.
            MenuCursor.Instance.ResetCurrent(_pcMasterList.transform.GetChild(0).GetComponent<MenuCursorTarget>());
        }

        /// <summary>
        /// ƒƒjƒ…[‚ğ•Â‚¶‚éB
        /// </summary>
        public void Close()
        {
            transform.GetChild(0).gameObject.SetActive(false);
        }

        /// <summary>
        /// w’èƒŠƒXƒg‚Ì‚·‚×‚Ä‚ÌƒAƒCƒeƒ€‚ğíœ‚·‚éB
        /// </summary>
        private void ClearItemList(FollowSelectedNode list)
        {
            // Destroys children from the highest index down, so the indexes that remain stay valid
            // as children are removed.
            for (int i = list.transform.childCount; i > 0; i--)
            {
                DestroyImmediate(list.transform.GetChild(i - 1).gameObject);
            }
        }

        private void RefreshPcMasterList()
        {
            //ƒŠƒXƒgƒNƒŠƒA
            ClearItemList(_pcMasterList);

            //ƒŠƒXƒgì¬
            MmCharacter chara = MasterManager.Instance.Characters;
            MenuCursorTarget up = null;
            MenuCursorTarget current = null;
            // Rows appear in the dictionary's value enumeration order, and each row shows the
            // record's PcId.
            foreach (MmCharacter.Param pc in chara.Dict.Values)
            {
                MenuCursorTarget node = Instantiate(_prefabItem).GetComponent<MenuCursorTarget>();

                node.transform.Find("Text").GetComponent<Text>().text = pc.PcId;

                node.transform.SetParent(_pcMasterList.transform);

                node.transform.localScale = Vector3.one;

                if (up == null)
                {
                    up = node;
                }

                // Links each row to the row before it. For example, the second row's Up is the
                // first row and the first row's Down is the second, while the ends stay unlinked.
                if (current != null)
                {
                    node.Up = current;
                    current.Down = node;
                }

                //‘O
                current = node;

                node.OnFocus.AddListener((MenuCursorTarget cursor) =>
                {
                    OnFocusPcMaster(cursor);
                });

                // Each decide listener captures this iteration's record, so a row creates the
                // entity for its own PcId.
                node.OnDecide.AddListener((MenuCursorTarget cursor) =>
                {
                    OnDecidePcMaster(pc);
                });
            }
        }

        private void RefreshPcEntityList()
        {
            //ƒŠƒXƒgƒNƒŠƒA
            ClearItemList(_pcEntityList);

            //ƒŠƒXƒgì¬
            HumanEntity[] entities = GameManager.Instance.GetAllHumanEntities(false);
            // Entity rows only display EntityId and get no navigation links or listeners, so the
            // cursor never lands on them through these links.
            foreach (HumanEntity entity in entities)
            {
                MenuCursorTarget node = Instantiate(_prefabItem).GetComponent<MenuCursorTarget>();

                node.transform.Find("Text").GetComponent<Text>().text = entity.EntityId;

                node.transform.SetParent(_pcEntityList.transform);

                node.transform.localScale = Vector3.one;
            }
        }

        private void OnFocusPcMaster(MenuCursorTarget cursor)
        {
            _pcMasterList.Scroll(cursor.transform.GetSiblingIndex());
        }

        private void OnDecidePcMaster(MmCharacter.Param playerCharacter)
        {
            HumanEntity humanEntity = null;
            // The loop keeps scanning after a match; any match is enough to prevent creation.
            foreach (HumanEntity entity in GameManager.Instance.GetAllHumanEntities(false))
            {
                if (entity.EntityId == playerCharacter.PcId)
                {
                    humanEntity = entity;
                }
            }
            if (humanEntity == null)
            {
                // Create receives PcId for both of its first two arguments.
                HumanEntity entity = HumanEntity.Create(playerCharacter.PcId, playerCharacter.PcId, true);
                GameManager.Instance.JoinHuman(entity, false);

                // The entity list is rebuilt only when an entity was added, so the new id appears
                // immediately.
                RefreshPcEntityList();
            }
        }
        #endregion Serialized method
    }
}
