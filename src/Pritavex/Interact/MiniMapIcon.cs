/*
 * Registers a minimap icon with this object's id, icon type and layer once the field initializes.
 * Start waits for FieldController.IsInitialized before subscribing, and the position used is the
 * one at that moment. The icon type defaults to Event.
 */
using Pritavex.Core;
using Pritavex.Map;
using Pritavex.UI.Hud;
using System.Collections;
using UnityEngine;

namespace Pritavex.Interact
{
    public class MiniMapIcon : MonoBehaviour
    {
        [SerializeField]
        string m_Id;
        [SerializeField]
        int m_Layer;
        [SerializeField]
        MiniMapController.IconType m_IconType = MiniMapController.IconType.Event;
        IEnumerator Start()
        {
            yield return new WaitUntil(() => { return FieldController.IsInitialized; });
            FieldController.Instance.AddInitializedListener(OnFieldInitialized);
        }

        private void Update()
        {

        }
        void OnFieldInitialized()
        {

            Singleton<MiniMapController>.Instance.EntryMapObject(transform.position, m_Id, m_IconType, m_Layer);

        }
    }
}
