/*
 * Satisfies the animation FX event listener with three empty handlers, so FX events on such a
 * character do nothing.
 */
using UnityEngine;

namespace Pritavex.Character
{
    /// <summary>
    /// Fxイベント処理で何もしないFxキャラクターを表現するEmptyFxController
    /// </summary>
    public class EmptyFxController : MonoBehaviour,IAnimationFxEventListener
    {
        public void FX_Bullet()
        {}

        public void FX_Charge()
        {}

        public void FX_Muzzle()
        {}
    }
}
