/*
 * Plays the logo sequence as a coroutine: a base "MenuIn" animation, a half-second real-time
 * pause, the logo animation (skippable by any key once _input_init is true), then "MenuOut". The
 * static _end flag turns true when all of it has finished, and other code polls it through IsEnd.
 */
using System.Collections;
using System.Collections.Generic;
using Garvaren.Core;
using UnityEngine;

namespace Garvaren.UI
{
    public class CompanyLogo : MonoBehaviour
    {
        [SerializeField]
        Animator _anim_base;
        [SerializeField]
        Animator _anim_velvotor;
        [SerializeField]
        Animator _anim_zaldatra;

        /// <summary>
        /// Stays false until other code sets it, and until then key presses cannot skip the logo.
        /// </summary>
        public static bool _input_init = false;
        /// <summary>
        /// Static, so it outlives this component; nothing here resets it to false.
        /// </summary>
        private static bool _end = false;

        private void Start()
        {
            StartCoroutine(Exec());
        }

        private bool IsEndAnim(Animator anim)
        {
            // A normalizedTime of 1 or more means the state has played through at least once.
            if (anim.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f) return false;
            return true;
        }

        private bool CheckAnimState(Animator anim, string state_name)
        {
            return anim.GetCurrentAnimatorStateInfo(0).IsName(state_name);
        }

        System.Collections.IEnumerator WaitChangeState(Animator anim, string state_name)
        {
            while (!CheckAnimState(anim, state_name))
            {
                yield return 0;
            }
        }

        /// <summary>
        /// Waiting for the state name first keeps the timing check from passing on the previous
        /// state's finished time.
        /// </summary>
        System.Collections.IEnumerator WaitEndAnim(Animator anim, string state_name)
        {
            // ステート待ち
            while (!anim.GetCurrentAnimatorStateInfo(0).IsName(state_name))
            {
                yield return 0;
            }

            // アニメ終了待ち
            while (anim.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f)
            {
                yield return 0;
            }
        }


        System.Collections.IEnumerator Exec()
        {
            _anim_base.SetTrigger("MenuIn");
            yield return StartCoroutine(WaitEndAnim(_anim_base, "MenuIn"));

            yield return new WaitForSecondsRealtime(0.5f);

            _anim_zaldatra.SetTrigger("IN");
            // Polls once per frame until the animator reaches the out state, whether it gets there
            // by skipping or on its own.
            while (true)
            {
                if (CheckAnimState(_anim_zaldatra, "CompanyLogoInOut_Out"))
                {
                    break;
                }
                if (_input_init && Input.anyKeyDown)
                {
                    _anim_zaldatra.SetBool("SKIP", true);
                }
                yield return 0;
            }
            yield return StartCoroutine(WaitEndAnim(_anim_zaldatra, "CompanyLogoInOut_Out"));

            _anim_base.SetTrigger("MenuOut");
            yield return StartCoroutine(WaitEndAnim(_anim_base, "MenuOut"));

            _end = true;
        }

        public static bool IsEnd()
        {
            return _end;
        }
    }

}
