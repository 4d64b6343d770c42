/*
 * Fades a character in and out by driving a shader dither-power property on its child renderers.
 * Initialize collects the renderers whose materials have that property. SetDitherPower clamps and
 * records the target value and switches renderers off at zero and back on when it leaves zero.
 * LateUpdate writes the value into the materials, or 0 while a temporary hide or close-camera flag
 * is set. Show and Hide ramp the value over real time in coroutines, whose enumerators are kept so
 * OnEnable can restart them after the object is disabled.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Pritavex.Core;

namespace Pritavex.Character
{
	public class CharacterDitherFade : MonoBehaviour
	{
		public const float DEFAULT_DURATION = 1.0f;

		[System.NonSerialized] List<Renderer> m_renderers = new List<Renderer>();
		private System.Collections.IEnumerator m_showCotoutine;
		private System.Collections.IEnumerator m_hideCotoutine;
		private float m_ditherPowerCap = 1.0f;
		private bool m_initialized = false;
		bool m_temporaryHide = false;
		bool m_tooCloseCamera = false;
		/// <summary>
		/// Starts at -1, meaning never set, so IsHidden is false until a power is first applied.
		/// </summary>
		private float m_lastDitherPower = -1.0f;
		/// <summary>
		/// Last value written to the materials, used to skip repeated writes. Refresh resets it to
		/// -1 to force the next write.
		/// </summary>
		private float _lastSetPower = -1.0f;

		public bool IsInitialized => m_initialized;
		public bool IsHidden => m_lastDitherPower == 0f;
		public float DitherPower => m_lastDitherPower;

		public void SetTemporaryHide(bool hide)
		{
			m_temporaryHide = hide;
		}

		public void SetTooCloseCamera(bool tooClose)
		{
			m_tooCloseCamera = tooClose;
		}

		private void LateUpdate()
		{
			// The hide flags override the output without changing m_lastDitherPower, so the
			// previous fade level comes back once they are cleared.
			UpdateMaterialProperty((m_temporaryHide || m_tooCloseCamera) ? 0f : m_lastDitherPower);
		}

		protected virtual void OnEnable()
		{
			// Unity stops coroutines when the object is disabled, so an unfinished fade is
			// restarted from its stored enumerator and continues from where it stopped.
			if (m_showCotoutine != null)
			{
				StartCoroutine(m_showCotoutine);
			}

			if (m_hideCotoutine != null)
			{
				StartCoroutine(m_hideCotoutine);
			}
		}

		public void Initialize()
		{
			InitRenderersArray();
			m_initialized = true;
		}

		private void InitRenderersArray()
		{
			Renderer[] rends = GetComponentsInChildren<Renderer>(true);
			m_renderers.Clear();

			foreach (Renderer r in rends)
			{
				// A renderer is kept if any one of its materials has the dither property.
				foreach (Material m in r.materials)
				{
					if (m.HasProperty(Const.DITHER_POWER_PROPERTY_NAME))
					{
						m_renderers.Add(r);
						break;
					}
				}
			}
		}

		public void Refresh()
		{
			InitRenderersArray();
			_lastSetPower = -1f;
			SetDitherPower(m_lastDitherPower);
		}

		public void Show(bool force0)
		{
			Show(DEFAULT_DURATION, force0);
		}

		public void Show(float duration = DEFAULT_DURATION, bool force0 = false, float delay = 0.0f)
		{
			if (delay <= 0f)
			{
				ShowSequence(duration, force0);
			}
			else
			{
				StartCoroutine(ShowDelay(duration, force0, delay));
			}
		}

		IEnumerator ShowDelay(float duration, bool force0, float delay)
		{
			yield return new WaitForSecondsRealtime(delay);
			ShowSequence(duration, force0);
		}

		void ShowSequence(float duration, bool force0)
		{
			// Cancels any running fade or pending delayed call, so the most recent Show or Hide
			// wins.
			StopAllCoroutines();
			m_hideCotoutine = null;
			m_showCotoutine = null;

			if (duration == 0f)
			{
				SetDitherPower(1.0f);
				return;
			}

			if (force0)
			{
				SetDitherPower(0f);
			}

			m_showCotoutine = ShowCoroutine(duration, force0);
			StartCoroutine(m_showCotoutine);
		}

		public void Hide(bool force0)
		{
			Hide(DEFAULT_DURATION, force0);
		}

		public void Hide(float duration = DEFAULT_DURATION, bool force0 = false, float delay = 0.0f)
		{
			if (delay <= 0f)
			{
				HideSequence(duration, force0);
			}
			else
			{
				StartCoroutine(HideDelay(duration, force0, delay));
			}
		}

		IEnumerator HideDelay(float duration, bool force0, float delay)
		{
			yield return new WaitForSecondsRealtime(delay);
			HideSequence(duration, force0);
		}

		void HideSequence(float duration, bool force0)
		{
			StopAllCoroutines();
			m_hideCotoutine = null;
			m_showCotoutine = null;

			if (duration == 0f)
			{
				SetDitherPower(0f);
				return;
			}

			if (force0)
			{
				SetDitherPower(1f);
			}

			m_hideCotoutine = HideCoroutine(duration, force0);
			StartCoroutine(m_hideCotoutine);
		}

		private void SetDitherPower(float power)
		{
			float clamped = Mathf.Clamp(power, 0f, m_ditherPowerCap);

			for (int i = m_renderers.Count - 1; i >= 0; i--)
			{
				if (m_renderers[i] != null)
				{
					// Renderers are toggled only when the power crosses zero. The very first call
					// with 0 also disables them, because the stored value starts at -1. Destroyed
					// renderers are removed; the loop runs backwards so removal does not skip
					// entries.
					if ((clamped == 0f) && (m_lastDitherPower != 0f))
					{
						m_renderers[i].enabled = false;
					}

					if ((clamped > 0f) && (m_lastDitherPower == 0f))
					{
						m_renderers[i].enabled = true;
					}
				}
				else
				{
					m_renderers.RemoveAt(i);
				}
			}

			m_lastDitherPower = clamped;
		}

		void UpdateMaterialProperty(float power)
		{
			if (_lastSetPower == power)
			{
				return;
			}

			_lastSetPower = power;

			foreach (Renderer r in m_renderers)
			{
				if (r != null)
				{
					foreach (Material m in r.materials)
					{
						if (m.HasProperty(Const.DITHER_POWER_PROPERTY_NAME) && (m.GetFloat(Const.DITHER_POWER_PROPERTY_NAME) != power))
						{
							m.SetFloat(Const.DITHER_POWER_PROPERTY_NAME, power);
						}
					}
				}
			}
		}

		IEnumerator ShowCoroutine(float duration, bool force0)
		{
			// Skipping frames to set correct dither power if it has been called in Awake().
			for (int i = 0; i < 2; i++)
			{
				yield return null;
			}

			// Resumes from the current power. With a duration of 1 and a power of 0.4, t starts at
			// 0.4 and the fade finishes after 0.6 s of real time.
			float t = force0 ? 0f : duration * m_lastDitherPower;

			do
			{
				// Real delta time keeps the fade running while game time is paused. The do-while
				// applies at least one step.
				t = Mathf.Clamp(t + TimeManager.RealDeltaTime, 0f, duration);
				float power = t / duration;
				SetDitherPower(power);
				yield return null;
			}
			while (t < duration);

			m_showCotoutine = null;
		}

		IEnumerator HideCoroutine(float duration, bool force0)
		{
			// Mirrors the show ramp. From a power of 0.4, t starts at 0.6, so power = (1 - 0.6) /
			// 1 = 0.4 and 0.4 s remain.
			float t = force0 ? 0f : duration * (1f - m_lastDitherPower);

			do
			{
				t = Mathf.Clamp(t + TimeManager.RealDeltaTime, 0f, duration);
				float power = (duration - t) / duration;
				SetDitherPower(power);
				yield return null;
			}
			while (t < duration);

			m_hideCotoutine = null;
		}
	}
}
