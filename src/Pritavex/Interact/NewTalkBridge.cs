/*
 * Links an ActionTarget to talk tracking. Initialize stores a character id and subscribes to the
 * target's OnAction, so each interaction reports that id to GameManager.TalkedTo. A null target
 * leaves only the id stored.
 */
using Pritavex.Core;
using UnityEngine;
using UnityEngine.Events;

namespace Pritavex.Interact
{
    [DisallowMultipleComponent]
    public class NewTalkBridge : MonoBehaviour
    {
        string _pcId;

        public void Initialize(string pcId, ActionTarget actionTarget)
        {
            _pcId = pcId;

            if (actionTarget != null)
            {
                actionTarget.OnAction.AddListener(OnAction);
            }
        }

        void OnAction(GameObject sendor)
        {
            Singleton<GameManager>.Instance.TalkedTo(_pcId);
        }
    }
}
