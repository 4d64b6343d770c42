/*
 * Shows this object's CanvasGroup at full alpha while the game is playing, its initialization is
 * done and at least one party member has HP of zero or less; in all other cases the alpha is set
 * to 0 every frame.
 */
using UnityEngine;
using Pritavex.Core;
using Pritavex.UI;


namespace Pritavex.UI.Hud
{
    /// <summary>
    /// ピンチ状態表現
    /// </summary>
    public class PinchEffect : MonoBehaviour
    {
        private CanvasGroup _canvas_group;

        // Use this for initialization
        void Start()
        {
            _canvas_group = this.gameObject.GetComponent<CanvasGroup>();
        }

        // Update is called once per frame
        void Update()
        {
            // ゲームが進行していない
            if (GameManager.IsPlaying() == false)
            {
                _canvas_group.alpha = 0f;
                return;
            }

            // 戦闘不能がいるかチェック
            bool has_knocked_down = false;
            foreach (Character.HumanEntity member in GameManager.Instance.GetAllPartyMembers(true))
            {
                // Any HP at or below zero counts as knocked down, and the first one found ends the
                // search.
                if (member.Hp <= 0)
                {
                    has_knocked_down = true;
                    break;
                }
            }

            // 戦闘不能がおり、ゲーム初期化終わっていたら 表示
            if (has_knocked_down && GameManager.Instance._gameInitializationDone)
            {
                _canvas_group.alpha = 1f;
                return;
            }

            _canvas_group.alpha = 0f;
        }
    }
}
