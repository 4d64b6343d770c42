/*
 * Plays 3D sound effects from an emitter object chosen at Start, when PostWwiseEvent is called
 * with an event name. Start picks this object, its parent, the root or the main camera as the
 * emitter. It then makes sure the emitter has an AudioSource, and only after that allows playback.
 * Optional distance culling from the main camera can skip a sound.
 */
using Garvaren.Core;
using Garvaren.UI;
using UnityEngine;

namespace Garvaren.Sound
{
	public class SoundAnimEvent : MonoBehaviour
	{
		public enum SoundEmitterType
		{
			Self,
			Parent,
			Root,
			MainCamera
		}

		[SerializeField]
		private SoundEmitterType soundEmitter;

		[SerializeField]
		private float _cullingDistance = 300f;

		[SerializeField]
		private bool _isCullingEnable;

		private GameObject m_emitterObj;

		private AudioSource m_audioSource;

		private bool m_isSoundPlayable;

		private uint m_playingId;

		private void Start()
		{
			m_isSoundPlayable = false;
			switch (soundEmitter)
			{
			case SoundEmitterType.Self:
				m_emitterObj = base.gameObject;
				break;
			case SoundEmitterType.Parent:
				if (base.transform.parent != null)
				{
					m_emitterObj = base.transform.parent.gameObject;
				}
				else
				{
					// With no parent, transform.root is this object itself, so after logging the
					// emitter behaves like Self.
					Debug.LogError("parent is null.");
					m_emitterObj = base.transform.root.gameObject;
				}
				break;
			case SoundEmitterType.Root:
				m_emitterObj = base.transform.root.gameObject;
				break;
			case SoundEmitterType.MainCamera:
				m_emitterObj = Camera.main.gameObject;
				break;
			}
			if (!(m_emitterObj == null))
			{
				AddAudioSource(m_emitterObj);
				m_isSoundPlayable = true;
			}
		}

		private void OnDisable()
		{
		}

		private void OnDestroy()
		{
			// Once destroyed, later PostWwiseEvent calls do nothing.
			m_isSoundPlayable = false;
		}

		public void PostWwiseEvent(string eventName)
		{
			// When culling is on, the sound is skipped if the main camera is farther than
			// _cullingDistance (300 by default) from the emitter. A distance exactly equal to it
			// still plays. The request goes to the SoundManager with the fixed value 100.
			if (m_isSoundPlayable && (!_isCullingEnable || !(Vector3.Distance(Camera.main.transform.position, m_emitterObj.transform.position) > _cullingDistance)))
			{
				Singleton<SoundManager>.Instance.PlayEnemySe3D(m_emitterObj, eventName, 100f);
			}
		}

		private void AddAudioSource(GameObject emitter)
		{
			if (emitter.GetComponent<AudioSource>() == null)
			{
				emitter.AddComponent<AudioSource>();
			}
		}
	}
}
