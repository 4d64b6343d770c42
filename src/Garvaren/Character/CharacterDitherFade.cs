/*
 * Fades a character in and out by driving a dither-power shader property on the child renderers
 * whose materials expose it. Show and Hide, optionally after a real-time delay, first stop any
 * running fade. They then either jump straight to the end value or run a coroutine that steps
 * m_lastDitherPower between 0 and 1 using TimeManager.RealDeltaTime. SetDitherPower only records
 * the value and toggles renderer visibility at the 0 boundary. LateUpdate then writes the value to
 * the materials, or writes 0 while a temporary hide or too-close camera flag is set. The renderer
 * list is built lazily once and rebuilt by Refresh.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Dogs.Core;
using Garvaren.Core;

namespace Garvaren.Character
{
    public class CharacterDitherFade : MonoBehaviour
    {
        /// <summary>
        /// Holds each renderer that has at least one material with the dither property, added once
        /// even if several materials qualify; destroyed renderers are pruned later in
        /// SetDitherPower.
        /// </summary>
        [System.NonSerialized]
        private List<Renderer> m_renderers = new List<Renderer>();
        /// <summary>
        /// Stays -1 until InitRenderersArray averages the materials' starting values; IsHidden is
        /// true only for exactly 0, which the clamp in SetDitherPower produces at the end of a
        /// hide.
        /// </summary>
        private float m_lastDitherPower = -1f;
        /// <summary>
        /// Upper bound for the clamp in SetDitherPower; nothing shown changes it from 1.
        /// </summary>
        private float m_ditherPowerCap = 1f;
        
        public const float DEFAULT_DURATION = 1f;
        
        /// <summary>
        /// The running fade's enumerator is kept so OnEnable can resume it; it is nulled when the
        /// fade completes or a new Show or Hide begins.
        /// </summary>
        private IEnumerator m_showCotoutine = null;
        private IEnumerator m_hideCotoutine = null;
        
        private bool m_initialized = false;

        private bool m_temporaryHide;   // ゲーム外の要因でじ見えなくさせたい場合に使用。
        private bool m_tooCloseCamera;  // カメラが近づきすぎている場合。

        public bool IsHidden { get { return m_lastDitherPower == 0f; } }
        public float DitherPower { get { return m_lastDitherPower; } }

        public void SetTemporaryHide(bool hide)
        { m_temporaryHide = hide; }
        
        public void SetTooCloseCamera(bool tooClose)
        { m_tooCloseCamera = tooClose; }

        /// <summary>
        /// Hide flags override the fade without touching m_lastDitherPower, so clearing them
        /// restores the faded value on the next frame; UpdateMaterialProperty returns early when
        /// the value is unchanged.
        /// </summary>
        void LateUpdate()
        {
            if( m_temporaryHide )   UpdateMaterialProperty(0f);
            else if( m_tooCloseCamera )   UpdateMaterialProperty(0f);
            else    UpdateMaterialProperty(m_lastDitherPower);
        }
        
        void Start()
        {
            InitIfNeed();
        }
        
        void OnEnable()
        {
            // RESTART(seek) that did not start due to inactivity.
            if( m_showCotoutine != null ) StartCoroutine(m_showCotoutine);
            // Passing the same enumerator again continues the fade from its last yield, with the
            // current time carried over, rather than starting over.
            if( m_hideCotoutine != null ) StartCoroutine(m_hideCotoutine);
        }

        private void InitIfNeed()
        {
            if( m_initialized ) return;
            
            InitRenderersArray();
        }

        /// <summary>
        /// Only the first matching material per renderer counts toward the average; for example,
        /// renderers whose values are 1 and 0 give m_lastDitherPower 0.5. With no matching renderer
        /// the previous value, initially -1, is kept.
        /// </summary>
        private void InitRenderersArray()
        {
            Renderer[] renderers = this.GetComponentsInChildren<Renderer>(true);
            float ditherSum = 0f;

            m_renderers.Clear();
            foreach( var renderer in renderers )
            {
                for( int i=0; i<renderer.materials.Length; ++i )
                {
                    if( !renderer.materials[i].HasProperty(Const.DITHER_POWER_PROPERTY_NAME) ) continue;
                    
                    m_renderers.Add(renderer);
                    ditherSum += renderer.materials[i].GetFloat(Const.DITHER_POWER_PROPERTY_NAME);
                    break;
                }
            }

            if( m_renderers.Count > 0 ) m_lastDitherPower = ditherSum / m_renderers.Count;
            
            m_initialized = true;
        }

        public void Refresh()
        {
            InitRenderersArray();
            // Resetting the cache forces the next LateUpdate to rewrite every material, including
            // those on newly found renderers.
            _lastSetPower = -1f;
            SetDitherPower(m_lastDitherPower);
        }
        
        public void Show(bool force0)
        {
            Show(DEFAULT_DURATION, force0);
        }

        /// <summary>
        /// The delay coroutine is not stored, so a Show or Hide issued during the delay cancels it
        /// through StopAllCoroutines and OnEnable never resumes it.
        /// </summary>
        public void Show(float duration = DEFAULT_DURATION, bool force0 = false, float delay = 0f)
        {
            InitIfNeed();

            if( delay <= 0f ) ShowSequence(duration, force0);
            else StartCoroutine(ShowDelay(duration, force0, delay));
        }

        /// <summary>
        /// delay時間だけまって表示する。
        /// </summary>
        private IEnumerator ShowDelay(float duration, bool force0, float delay)
        {
            yield return new WaitForSecondsRealtime(delay);

            ShowSequence(duration, force0);
        }

        /// <summary>
        /// 実際に表示するステートメント。ディザをかけて非表示の状態から、指定した速度ですこしづつ可視化していく。
        /// </summary>
        private void ShowSequence(float duration, bool force0)
        {
            StopAllCoroutines(); // オンゴーイングな操作をすべて中断する
            m_hideCotoutine = null;
            m_showCotoutine = null;

            // A zero duration makes the character fully visible at once, with no coroutine.
            if( duration == 0f )
            {
                SetDitherPower(1.0f);
                return ;
            }
            // With force0 the fade starts from fully dithered; otherwise it continues from the
            // current power.
            if( force0 ) SetDitherPower(0f);
            m_showCotoutine = ShowCoroutine(duration, force0);
            StartCoroutine(m_showCotoutine);
        }

        public void Hide(bool force0)
        {
            Hide(DEFAULT_DURATION, force0);
        }

        public void Hide(float duration = DEFAULT_DURATION, bool force0 = false, float delay = 0f)
        {
            InitIfNeed();

            if( delay <= 0f ) HideSequence(duration, force0);
            else StartCoroutine(HideDelay(duration, force0, delay));
        }

        /// <summary>
        /// delay時間だけまって非表示にする。
        /// </summary>
        private IEnumerator HideDelay(float duration, bool force0, float delay)
        {
            yield return new WaitForSecondsRealtime(delay);

            HideSequence(duration, force0);
        }

        /// <summary>
        /// 実際に非表示にするステートメント。表示された状態から、指定した速度ですこしづつ非可視化していく。
        /// </summary>
        private void HideSequence(float duration, bool force0)
        {
            StopAllCoroutines(); // オンゴーイングな操作をすべて中断する
            m_hideCotoutine = null;
            m_showCotoutine = null;

            // A zero duration hides the character at once; with force0 a timed hide starts from
            // fully visible.
            if( duration == 0f )
            {
                SetDitherPower(0f);
                return ;
            }
            if( force0 ) SetDitherPower(1f);
            m_hideCotoutine = HideCoroutine(duration, force0);
            StartCoroutine(m_hideCotoutine);
        }

        /// <summary>
        /// Material values are untouched here; LateUpdate applies them. Renderers are disabled only
        /// on the step into 0 and re-enabled only on the step out of it, compared against the
        /// previous value. The loop runs backwards so RemoveAt of a destroyed renderer does not
        /// skip the next entry.
        /// </summary>
        private void SetDitherPower(float power)
        {
            InitIfNeed();

            float clampedPower = Mathf.Clamp(power, 0f, m_ditherPowerCap);
            for( int i=m_renderers.Count-1; i>=0; --i )
            {
                if( m_renderers[i] != null )
                {
                    if( clampedPower == 0f && m_lastDitherPower != 0f ) m_renderers[i].enabled = false;
                    if( clampedPower > 0f && m_lastDitherPower == 0f ) m_renderers[i].enabled = true;
                }
                else
                {
                    m_renderers.RemoveAt(i);
                }
            }

            m_lastDitherPower = clampedPower;
        }
        
        private void UpdateMaterialProperty(float power)
        {
            // Caches the last written value; each material is also checked before SetFloat so
            // unchanged materials are skipped.
            if( _lastSetPower == power ) return;

            _lastSetPower = power;
            
            foreach( var renderer in m_renderers )
            {
                if( renderer != null )
                {
                    foreach( var material in renderer.materials )
                    {
                        if( material.HasProperty(Const.DITHER_POWER_PROPERTY_NAME) && material.GetFloat(Const.DITHER_POWER_PROPERTY_NAME) != power) 
                        {
                            material.SetFloat(Const.DITHER_POWER_PROPERTY_NAME, power);
                        }
                    }
                }
            }
        }

        private IEnumerator ShowCoroutine(float duration, bool force0)
        {
            // Waits two frames before reading the start value.
            for( int i=0; i<2; ++i ) yield return null;
            // The start time is scaled by the current power so the remaining part of the fade
            // keeps the same speed; with duration 1 and power 0.5, time starts at 0.5 and the fade
            // finishes 0.5 s later.
            float time = (force0 ? 0f:duration * m_lastDitherPower);
            
            do
            {
                // The clamp makes the last step land exactly on duration, so the final power is
                // exactly 1.
                time = Mathf.Clamp(time+TimeManager.RealDeltaTime, 0f, duration);

                float p = time/duration;
                SetDitherPower(p);
                
                yield return null;
            } while( time<duration );
            
            m_showCotoutine = null;
        }
        
        private IEnumerator HideCoroutine(float duration, bool force0)
        {
            // Mirrors ShowCoroutine without the frame wait; with duration 2 and power 0.25, time
            // starts at 1.5, so the hide takes 0.5 s and ends at exactly 0.
            float time = (force0 ? 0f:duration * (1f-m_lastDitherPower));
            do
            {
                time = Mathf.Clamp(time+TimeManager.RealDeltaTime, 0f, duration);

                float p = (duration-time)/duration;
                SetDitherPower(p);
                
                yield return null;
            } while( time<duration );
            
            m_hideCotoutine = null;
        }
        /// <summary>
        /// -1 forces the first UpdateMaterialProperty call to write the materials.
        /// </summary>
        private float _lastSetPower = -1f;
    }
}
