/*
 * Registers an area-change icon on the minimap at this object's position and layer. Start waits
 * until FieldController reports it is initialized before subscribing, and the icon is added when
 * that initialized callback fires.
 */
using Pritavex.Core;
using Pritavex.Map;
using Pritavex.UI.Hud;
using System.Collections;
using UnityEngine;


namespace Pritavex.Interact
{
    public class AreaChange : MonoBehaviour
    {
        [SerializeField] int m_Layer;
        IEnumerator Start()
        {
            yield return new WaitUntil(() => { return FieldController.IsInitialized; });
            FieldController.Instance.AddInitializedListener(OnFieldInitialized);
        }

        void OnFieldInitialized()
        {

            Singleton<MiniMapController>.Instance.EntryOther(transform.position, MiniMapController.IconType.AreaChange, m_Layer);

        }
    }
}
