/*
 * Plays the startup logo sequence as one coroutine started from Start. The base animator plays its
 * in-animation, then each of the two logo animators in turn is triggered and watched until it
 * reaches its out state. Finally the base plays its out-animation and the static end flag is set.
 * While a logo is showing, any of four buttons sets its SKIP bool, but only once the static input
 * flag is true. IsEnd reports whether the whole sequence has finished.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Rewired;
using TMPro;

namespace Pritavex.UI {
	public class CompanyLogo : MonoBehaviour {
		[SerializeField] Animator _anim_base;
		[SerializeField] Animator _anim_velvotor;
		[SerializeField] Animator _anim_zaldatra;

		public static bool _input_init = false;
		static bool _end = false;

		// Start is called before the first frame update
		void Start() {
			StartCoroutine( this.Exec());
		}

		// Update is called once per frame
		void Update() {
		}

		private bool IsEndAnim(Animator anim)
		{
			var st_inf = anim.GetCurrentAnimatorStateInfo( 0);
            if (st_inf.normalizedTime < 1.0f) {
				return false;
			}

			return true;
		}

		private bool CheckAnimState(Animator anim, string state_name)
		{
			var st_inf = anim.GetCurrentAnimatorStateInfo( 0);
			return st_inf.IsName( state_name);
		}
		
		IEnumerator WaitChangeState( Animator anim, string state_name)
		{
            while (CheckAnimState(anim, state_name) == false)
            {
                yield return 0;
            }
		}
		
		/// <summary>
		/// Waits first for the named state to become current, because right after SetTrigger the
		/// animator still reports the previous state, whose normalizedTime may already be past 1
		/// and would end the wait at once. Then it waits until the state has played through once.
		/// </summary>
		IEnumerator WaitEndAnim( Animator anim, string state_name)
		{
            while (anim.GetCurrentAnimatorStateInfo(0).IsName(state_name) == false)
            {
                yield return 0;
            }

            while (anim.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f)
            {
                yield return 0;
            }
		}

		IEnumerator Exec()
		{
			_anim_base.SetTrigger("MenuIn");
			yield return StartCoroutine( this.WaitEndAnim( _anim_base, "MenuIn"));

			_anim_velvotor.SetTrigger( "IN");

            while (true)
            {
                if ( CheckAnimState( _anim_velvotor, "CompanyLogoInOut_Out")) {
                    break;
                }

                // Presses are ignored until _input_init is true. Setting SKIP only asks the
                // animator to leave early; the loop still ends only when the out state is reached.
                if ( _input_init) {
                    if ( Input.GetButtonDown( "Decide") ||
                         Input.GetButtonDown( "Cancel") ||
                         Input.GetButtonDown( "Function1") ||
                         Input.GetButtonDown( "Function2")) {
                        _anim_velvotor.SetBool( "SKIP", true);
                    }
                }
    			yield return 0;
            }

			yield return StartCoroutine( this.WaitEndAnim( _anim_velvotor, "CompanyLogoInOut_Out"));
			
			_anim_zaldatra.SetTrigger( "IN");

            while (true)
            {
                if ( CheckAnimState( _anim_zaldatra, "CompanyLogoInOut_Out")) {
                break;
                }

                if ( _input_init) {
                    if ( Input.GetButtonDown( "Decide") ||
                         Input.GetButtonDown( "Cancel") ||
                         Input.GetButtonDown( "Function1") ||
                         Input.GetButtonDown( "Function2")) {
                        _anim_zaldatra.SetBool( "SKIP", true);
                    }
                }
                yield return 0;
            }

			yield return StartCoroutine( this.WaitEndAnim( _anim_zaldatra, "CompanyLogoInOut_Out"));
			
			_anim_base.SetTrigger("MenuOut");
			yield return StartCoroutine( this.WaitEndAnim( _anim_base, "MenuOut"));
			_end = true;
		}

		static public bool IsEnd() {
			return _end;
		}
	}
}
