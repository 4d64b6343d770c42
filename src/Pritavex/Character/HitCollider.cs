/*
 * At Awake, finds the nearest BattleBrainBase on this object or an ancestor so hits on this
 * collider reach their owner.
 */
using Pritavex.Battle;
using UnityEngine;

namespace Pritavex.Character
{
    public class HitCollider : MonoBehaviour
    {
        public BattleBrainBase Brain {
            get;
            private set;
        }

        private void Awake() {
            for (Transform transform = base.transform; transform != null; transform = transform.parent)
            {
                Brain = transform.GetComponent<BattleBrainBase>();
                // First match wins; with no match Brain stays null.
                if(Brain != null) {
                    break;
                }
            }
        }
    }
}
