/*
 * Drives one floating damage or text label over a world position through a state machine:
 * INITIALIZE, STANDBY, FADEIN, DISPLAY, FADEOUT, then back to STANDBY. Initialize must run first;
 * it hides and deactivates the object and moves it to STANDBY, and Setup is ignored until then.
 * Setup fills the texts, colors and icons, cancels whatever the popup was doing, and starts the
 * fade-in. The fades run as coroutines that call NextState when done. Meanwhile Update keeps the
 * label over its target on screen, raises it over time and times the display phase. All timing
 * pauses while DamagePopupMenu.CanMovingPopup is false.
 */
using Dogs.Core;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Garvaren.Core;

namespace Garvaren.UI
{
    public class DamagePopup : MonoBehaviour
    {
        /// <summary>
        /// Keys passed to Const.Get each time a value is needed, for the display duration, the fade
        /// duration and the rise rate.
        /// </summary>
        private const string DISPLAY_TIME = "DOGS_DAMAGE_POPUP_DISPLAY_TIME";
        private const string FADE_TIME = "DOGS_DAMAGE_POPUP_FADE_TIME";
        private const string MOVE_UP_DISTANCE = "DOGS_DAMAGE_POPUP_MOVE_UP_DISTANCE";

        [SerializeField, Header("ダメージテキスト")]
        private MenuText _menuText;

        [SerializeField, Header("サブテキスト")]
        private MenuText _menuSubText;

        [SerializeField, Header("アイコン")]
        private Image _imageIcon;

        [SerializeField, Header("ダメージ減衰アイコン")]
        private RectTransform _damageReductionIcon;

        private RectTransform _rectTransform;

        /// <summary>
        /// World position the label follows; it is projected to screen space every frame so the
        /// label stays over the target as the camera moves.
        /// </summary>
        private Vector3 _worldPos;

        /// <summary>
        /// _time counts display time only; it drives the rise in UpdatePos and is reset to zero by
        /// Setup through ResetState.
        /// </summary>
        private float _time;
        private float _nowMoveUpDistance;

        private enum State
        {
            INITIALIZE,
            FADEIN,
            FADEOUT,
            DISPLAY,
            STANDBY
        }
        private State _state;

        /// <summary>
        /// Last damage written; Initialize sets it to -1 so the first non-negative damage always
        /// differs and is written.
        /// </summary>
        private int _nowDamage;
        private UiUtils.ColorType _nowColor;
        private UiUtils.ColorType _nowSubColor;
        /// <summary>
        /// Handle of the fade coroutine started by NextState, kept so a later Setup can stop it.
        /// </summary>
        private Coroutine _fadeCoroutine;

        public void Setup(DamagePopupMenu.PopupFactor factor)
        {
            // The state is still INITIALIZE before Initialize, or when Initialize returned early
            // because a text was missing, and in both cases the request is dropped.
            if(!Initialized())
            {
                return;
            }
            SetDamageText(factor.Damage, factor.IsDamageReduction);
            SetSubText(factor.SubText);
            SetColor(factor.Color);
            SetSubColor(factor.SubColor);
            SetIcon(factor.ProcessType);

            // Resetting after the new content is set cuts off a popup that is still fading or
            // displaying and replays it from the start with that content.
            ResetState();

            _worldPos = factor.TargetPos;
            UpdatePos();
            // From STANDBY, this activates the object and starts FadeIn.
            NextState();
        }

        //リユースできるようにしていないので予約されてるポップをリセットし呼び出したら発火するようにする
        private void ResetState()
        {
            // Forcing STANDBY makes the NextState call in Setup always take the STANDBY branch,
            // whatever phase the popup was in.
            if(!IsStandby())
            {
                _state = State.STANDBY;
            }

            StopFadeCoroutine();
            _time = 0f;
            HideText();
        }

        public void Initialize()
        {
            _state = State.INITIALIZE;

            if(_rectTransform == null)
            {
                _rectTransform = gameObject.GetComponent<RectTransform>();
            }

            // Without both texts the popup stays in INITIALIZE, which makes Setup ignore it.
            if(_menuText == null || _menuSubText == null)
            {
                return;
            }

            StopFadeCoroutine();

            SetColor(UiUtils.ColorType.NORMAL, true);
            SetSubColor(UiUtils.ColorType.NORMAL, true);
            HideText();
            gameObject.SetActive(false);
            _nowDamage = -1;

            // Moves INITIALIZE to STANDBY, marking the popup ready for Setup.
            NextState();
        }

        // Update is called once per frame
        void Update()
        {
            switch (_state)
            {
                case State.INITIALIZE:
                    HideText();
                    break;
                case State.FADEIN:
                    UpdatePos();
                    break;
                case State.DISPLAY:
                    // Example: if DISPLAY_TIME were 1, the label rises for about one second of
                    // unpaused time, and then NextState starts the fade-out.
                    if(_time<=Const.Get(DISPLAY_TIME))
                    {
                        UpdatePos();
                        // While paused, the label keeps tracking its target but neither rises
                        // further nor uses up display time.
                        if(DamagePopupMenu.CanMovingPopup)
                        {
                            _time += Time.deltaTime;
                        }
                    }
                    else {
                        NextState();
                    }
                    break;
                // _time no longer grows here, so the label holds its final height above the target
                // during the fade-out.
                case State.FADEOUT:
                    UpdatePos();
                    break;
                case State.STANDBY:
                    HideText();
                    break;
                default:
                    break;
            }
        }

        private void SetDamageText(int damage, bool isDamageReduction, bool Initialize = false)
        {
            _damageReductionIcon.gameObject.SetActive(isDamageReduction);

            // Negative damage, which text-only popups send as -1, clears the main text and leaves
            // only the subtext visible.
            if(damage < 0)
            {
                _menuText.SetText("");
                _nowDamage = damage;
                return;
            }

            // Skips rewriting the text when the value is unchanged, unless the Initialize argument
            // forces it.
            if (_nowDamage != damage || Initialize)
            {
                _menuText.SetText(damage.ToString());
                if (isDamageReduction)
                {
                    // Offsets the reduction icon by half of text width plus icon width. With a
                    // 60-wide text and a 20-wide icon its centre goes to x -40, so its right edge
                    // meets the left edge of a 60-wide text centred on zero.
                    _damageReductionIcon.localPosition = new Vector2((_menuText.preferredWidth + _damageReductionIcon.sizeDelta.x) / -2, _damageReductionIcon.localPosition.y);
                }
                _nowDamage = damage;
            }
        }

        private void SetSubText(string message)
        {
            _menuSubText.SetText(message);
        }

        private void SetColor(UiUtils.ColorType color, bool Initialize = false)
        {
            // The color is written only when it changes; Initialize passes true to force the write
            // even when the cached value already matches.
            if (_nowColor != color || Initialize)
            {
                _menuText.color = UiUtils.GetColor(color);
                _nowColor = color;
            }
        }

        private void SetSubColor(UiUtils.ColorType color, bool Initialize = false)
        {
            if (_nowSubColor != color || Initialize)
            {
                _menuSubText.color = UiUtils.GetColor(color);
                _nowSubColor = color;
            }
        }

        private void SetIcon(Dogs.Master.MmBuff.ProcessType type)
        {
            switch(type)
            {
                case Dogs.Master.MmBuff.ProcessType.NONE:
                    break;
                case Dogs.Master.MmBuff.ProcessType.SPEED:
                    break;
                case Dogs.Master.MmBuff.ProcessType.INCREASE_DAMAGE:
                    break;
                case Dogs.Master.MmBuff.ProcessType.REDUCE_DAMAGE:
                    break;
                case Dogs.Master.MmBuff.ProcessType.DOT_FIRE:
                    break;
                case Dogs.Master.MmBuff.ProcessType.DOT_COLD:
                    break;
                case Dogs.Master.MmBuff.ProcessType.DOT_POISON:
                    break;
                case Dogs.Master.MmBuff.ProcessType.DOT_LIGHTNING:
                    break;
                case Dogs.Master.MmBuff.ProcessType.FREEZE:
                    break;
            }

            // The icon is shown for every process type except NONE.
            bool active = type != Dogs.Master.MmBuff.ProcessType.NONE;
            _imageIcon.gameObject.SetActive(active);
        }

        private void UpdatePos()
        {
            // Position updates are skipped until Initialize has cached the RectTransform.
            if(_rectTransform==null)
            {
                return;
            }
            // The rise grows linearly with display time, rise rate times seconds shown. It is
            // added in screen units after the world position is projected with the main camera.
            _nowMoveUpDistance = Const.Get(MOVE_UP_DISTANCE) * _time;
            Vector3 pos = RectTransformUtility.WorldToScreenPoint(Camera.main, _worldPos);
            pos.y += _nowMoveUpDistance;
            _rectTransform.position = pos;
        }

        private System.Collections.IEnumerator FadeIn()
        {
            float time = 0;
            float rate = 0f;
            // Starting from the current alpha lets a fade restarted by OnEnable continue instead
            // of jumping back to transparent.
            float alphaStart = _menuText.alpha;
            while (rate < 1f)
            {
                yield return null;
                if (DamagePopupMenu.CanMovingPopup)
                {
                    time += Time.deltaTime;
                }
                // rate climbs from alphaStart to 1. Example: starting at 0 with a fade time of
                // 0.5, a quarter second of unpaused time gives alpha 0.5, and reaching 1 ends the
                // loop and moves the state to DISPLAY.
                rate = (Mathf.Clamp(time / Const.Get(FADE_TIME), 0f, 1f - alphaStart)) + alphaStart;
                _menuText.alpha = rate;
                _menuSubText.alpha = rate;
            }
            NextState();
        }

        private System.Collections.IEnumerator FadeOut()
        {
            float time = 0;
            float rate = 1f;
            float alphaStart = _menuText.alpha;
            while (rate > 0f)
            {
                yield return null;
                if (DamagePopupMenu.CanMovingPopup)
                {
                    time += Time.deltaTime;
                }
                // Mirrors FadeIn: alpha falls from its starting value to 0 over the fade time,
                // after which NextState deactivates the popup and returns it to STANDBY.
                rate = alphaStart - Mathf.Clamp(time / Const.Get(FADE_TIME), 0f, alphaStart);
                _menuText.alpha = rate;
                _menuSubText.alpha = rate;
            }
            NextState();
        }

        private void StopFadeCoroutine()
        {
            if(_fadeCoroutine!=null)
            {
                StopCoroutine(_fadeCoroutine);
            }
        }

        private void NextState()
        {
            switch(_state)
            {
                case State.INITIALIZE:
                    _state = State.STANDBY;
                    break;
                case State.STANDBY:
                    // The object is activated before StartCoroutine because Unity cannot start a
                    // coroutine on an inactive GameObject.
                    gameObject.SetActive(true);
                    _state = State.FADEIN;
                    _fadeCoroutine = StartCoroutine(FadeIn());
                    break;
                case State.FADEIN:
                    _state = State.DISPLAY;
                    break;
                case State.DISPLAY:
                    _state = State.FADEOUT;
                    _fadeCoroutine = StartCoroutine(FadeOut());
                    break;
                case State.FADEOUT:
                    gameObject.SetActive(false);
                    _state = State.STANDBY;
                    break;
                default:
                    return;
            }
        }

        private bool Initialized()
        {
            return _state != State.INITIALIZE;
        }

        private bool IsStandby()
        {
            return (_state == State.STANDBY);
        }

        private void HideText()
        {
            _menuText.alpha = 0f;
            _menuSubText.alpha = 0f;
        }

        private void OnEnable()
        {
            // Unity stops a behaviour's coroutines when its GameObject is deactivated, so a fade
            // still in progress is restarted here from the current alpha when the object becomes
            // active again.
            if(_state == State.FADEOUT)
            {
                StartCoroutine(FadeOut());
            }
            else if(_state == State.FADEIN)
            {
                StartCoroutine(FadeIn());
            }
        }

        private void OnDisable()
        {

        }
    }
}
