/*
 * Audio options menu with BGM, SE and voice volume gauges plus a voice actor selector. The gauges
 * work in level indices 0 to 5, mapped to volumes through a table read from Const, and each gauge
 * change writes its volume to SystemConfig at once. The actor choice is only recorded while the
 * menu is open. MenuEnd compares it with SoundManager's current voice type and, outside the
 * dungeon, loads the new voice resources before advancing the sequence. Initialize wires all
 * callbacks and runs once, lazily from MenuStart.
 */
using System.Collections;
using Dogs.Core;
using Dogs.Master;
using Garvaren.Core;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

namespace Garvaren.UI
{
	public class AudioSettingsMenu : OptionMenuBase
	{
		public void Initialize()
		{
			// Cancel on any gauge routes to Close, which does nothing in the dungeon scene; there
			// MenuUpdate closes the menu instead.
			this.bgmGauge.onValueChange.AddListener(new UnityAction<int>(this.SetBgmLevel));
			this.bgmGauge.OnCancel.AddListener(new UnityAction<MenuCursorTarget>(this.Close));
			this.seGauge.onValueChange.AddListener(new UnityAction<int>(this.SetSeLevel));
			this.seGauge.OnCancel.AddListener(new UnityAction<MenuCursorTarget>(this.Close));
			this.voiceGauge.onValueChange.AddListener(new UnityAction<int>(this.SetVoiceLevel));
			this.voiceGauge.OnCancel.AddListener(new UnityAction<MenuCursorTarget>(this.Close));
			int @int = Const.GetInt("VOICE_CHANGE_ENABLE");
			// In the dungeon, or when VOICE_CHANGE_ENABLE is 0, the actor selector is hidden and
			// downward navigation from the voice gauge is removed. _newVoiceType is seeded with
			// the current type, so MenuEnd sees no change.
			if (Singleton<MenuManager>.Instance.GetSceneID() == MenuManager.SceneID.DUNGEON || @int == 0)
			{
				this.voiceGauge.Down = null;
				this._dogVoiceMode.gameObject.SetActive(false);
				this._newVoiceType = Singleton<SoundManager>.Instance.GetVoiceType();
			}
			else
			{
				this._dogVoiceMode.onValueChange.AddListener(new UnityAction<SelectPlateController.Plate>(this.SetDogVoiceMode));
				this._dogVoiceMode.OnFocus.AddListener(new UnityAction<MenuCursorTarget>(this.SetVoiceChangeButtonGuide));
				this._dogVoiceMode.OnDefocus.AddListener(new UnityAction<MenuCursorTarget>(this.SetNormalButtonGuide));
				this._dogVoiceMode.OnCancel.AddListener(new UnityAction<MenuCursorTarget>(this.Close));
				SoundManager.VoiceType voiceType = Singleton<SoundManager>.Instance.GetVoiceType();
				// LEFT stands for ACTOR_A and RIGHT for any other type; SetDogVoiceMode maps the
				// plates back the same way.
				if (voiceType == SoundManager.VoiceType.ACTOR_A)
				{
					this._dogVoiceMode.SetLevel(SelectPlateController.Plate.LEFT);
				}
				else
				{
					this._dogVoiceMode.SetLevel(SelectPlateController.Plate.RIGHT);
				}
				this._newVoiceType = voiceType;
			}
			// Index 0 is volume 0 and indices 1 to 5 come from Const, giving six levels. Both
			// conversions assume the table rises with the index.
			this._constVolumeSettings = new int[]
			{
				0,
				Const.GetInt("DOGS_AUDIO_VOLUME_LEVEL_1"),
				Const.GetInt("DOGS_AUDIO_VOLUME_LEVEL_2"),
				Const.GetInt("DOGS_AUDIO_VOLUME_LEVEL_3"),
				Const.GetInt("DOGS_AUDIO_VOLUME_LEVEL_4"),
				Const.GetInt("DOGS_AUDIO_VOLUME_LEVEL_5")
			};
			this._menuCursor.SetStickLeftRightCallBack(true);
			this._initialized = true;
		}

		public void StartAduioSettingsMenu()
		{
			// Converts the stored volumes into gauge levels. After a gauge change the same fields
			// hold the table volume instead of the level.
			this.bgmLevel = this.VolumeToLevel(SystemConfig.BgmVolume);
			this.seLevel = this.VolumeToLevel(SystemConfig.SeVolume);
			this.voiceLevel = this.VolumeToLevel(SystemConfig.VoiceVolume);
			this.bgmGauge.Initialize(this.bgmLevel, true);
			this.seGauge.Initialize(this.seLevel, true);
			this.voiceGauge.Initialize(this.voiceLevel, true);
		}

		public void SetBgmLevel(int level)
		{
			this.bgmLevel = this.LevelToVolume(level);
			SystemConfig.SetBgmVolume(this.bgmLevel);
		}

		public void SetSeLevel(int level)
		{
			this.seLevel = this.LevelToVolume(level);
			SystemConfig.SetSeVolume(this.seLevel);
		}

		public void SetVoiceLevel(int level)
		{
			this.voiceLevel = this.LevelToVolume(level);
			SystemConfig.SetVoiceVolume(this.voiceLevel);
			// Plays a sample voice at the new voice volume.
			Singleton<SoundManager>.Instance.PlayVoice("EVENT_VOICE_SHIBA_JOY1");
		}

		public void SetDogVoiceMode(SelectPlateController.Plate plate)
		{
			// Ignores the plate until GameManager is initialized. The choice is only stored here
			// and is applied in MenuEnd.
			if (!Singleton<GameManager>.IsInitialized)
			{
				return;
			}
			if (plate == SelectPlateController.Plate.RIGHT)
			{
				this._newVoiceType = SoundManager.VoiceType.ACTOR_B;
				return;
			}
			if (plate != SelectPlateController.Plate.LEFT)
			{
				return;
			}
			this._newVoiceType = SoundManager.VoiceType.ACTOR_A;
		}

		/// <summary>
		/// Shows the loading icon and requests the active character's voice set for the chosen
		/// type. It waits each frame until SoundManager stops loading, then hides the icon and
		/// advances the sequence that MenuEnd left open.
		/// </summary>
		private IEnumerator WaitVoiceResourcLoad(SoundManager.VoiceType voiceType)
		{
			this._loadIcon.gameObject.SetActive(true);
			this._loadIcon.Initialize();
			this._loadIcon.Show();
			Singleton<SoundManager>.Instance.VoiceResourceLoad(GameManager.GetActivePc().CharacterId, voiceType);
			yield return new WaitWhile(() => Singleton<SoundManager>.Instance.IsVoiceResourceLoading());
			this._loadIcon.gameObject.SetActive(false);
			Singleton<MenuManager>.Instance.MenuSequenceNext(this, null, null);
			yield break;
		}

		/// <summary>
		/// Any level outside the table, for example -1 or 6, maps to entry 0, which is volume 0.
		/// </summary>
		public int LevelToVolume(int level)
		{
			if (level >= this._constVolumeSettings.Length || level < 0)
			{
				return this._constVolumeSettings[0];
			}
			return this._constVolumeSettings[level];
		}

		/// <summary>
		/// Returns the first level whose table volume is at least the given one. Volume 0 gives
		/// level 0, and a volume above the last entry gives level 5, the last index.
		/// </summary>
		public int VolumeToLevel(float volume)
		{
			for (int i = 0; i < this._constVolumeSettings.Length; i++)
			{
				if (volume <= this._constVolumeSettings[i])
				{
					return i;
				}
			}
			return this._constVolumeSettings.Length - 1;
		}

		/// <summary>
		/// Inside the dungeon this cancel is ignored, so closing goes only through MenuUpdate's
		/// button checks.
		/// </summary>
		public void Close(MenuCursorTarget target)
		{
			if (Singleton<MenuManager>.Instance.GetSceneID() == MenuManager.SceneID.DUNGEON)
			{
				return;
			}
			base.MenuClose();
		}

		public override void MenuChangeLanguage(Garvaren.Master.Language lang)
		{
			this._menuTitle.text = (string)MasterManager.MessageTexts.Find("OPTION_AUDIO_TITLE").Text;
			this._menuSubTitle.text = (string)MasterManager.MessageTexts.Find("OPTION_AUDIO_SUB_TITLE").Text;
			this._bgmTitle.text = (string)MasterManager.MessageTexts.Find("OPTION_AUDIO_BGM").Text;
			this._seTitle.text = (string)MasterManager.MessageTexts.Find("OPTION_AUDIO_SE").Text;
			this._voiceTitle.text = (string)MasterManager.MessageTexts.Find("OPTION_AUDIO_VOICE").Text;
		}

		private void SetNormalButtonGuide(MenuCursorTarget target)
		{
			Singleton<MenuManager>.Instance.OpenButtonGuide();
			Singleton<MenuManager>.Instance.SetButtonGuide(ButtonGuideMenu.ButtonIconType.TYPE_B, (string)MasterManager.MessageTexts.Find("COMMON_BUTTON_BACK").Text);
			Singleton<MenuManager>.Instance.SetButtonGuide(ButtonGuideMenu.ButtonIconType.TYPE_CROSS_LEFT, (string)MasterManager.MessageTexts.Find("OPTION_DISPLAY_AUDIO_VOLUME_DOWN").Text);
			Singleton<MenuManager>.Instance.SetButtonGuide(ButtonGuideMenu.ButtonIconType.TYPE_CROSS_RIGHT, (string)MasterManager.MessageTexts.Find("OPTION_DISPLAY_AUDIO_VOLUME_UP").Text);
			Singleton<MenuManager>.Instance.UpdateButtonGuide();
		}

		/// <summary>
		/// While the actor selector has focus, only the back guide is shown. Defocus restores the
		/// volume guides through SetNormalButtonGuide.
		/// </summary>
		private void SetVoiceChangeButtonGuide(MenuCursorTarget target)
		{
			Singleton<MenuManager>.Instance.OpenButtonGuide();
			Singleton<MenuManager>.Instance.SetButtonGuide(ButtonGuideMenu.ButtonIconType.TYPE_B, (string)MasterManager.MessageTexts.Find("COMMON_BUTTON_BACK").Text);
			Singleton<MenuManager>.Instance.UpdateButtonGuide();
		}

		public override void MenuInitualize()
		{
			Singleton<MenuManager>.Instance.MenuSequenceNext(this, null, null);
		}

		public override void MenuStartWait()
		{
		}

		public override void MenuStart()
		{
			// Initialize runs once per instance; later openings only refresh the gauges and the
			// button guide.
			if (!this._initialized)
			{
				this.Initialize();
			}
			Singleton<MenuManager>.Instance.OpenButtonGuide();
			Singleton<MenuManager>.Instance.SetButtonGuide(ButtonGuideMenu.ButtonIconType.TYPE_B, (string)MasterManager.MessageTexts.Find("COMMON_BUTTON_BACK").Text);
			Singleton<MenuManager>.Instance.SetButtonGuide(ButtonGuideMenu.ButtonIconType.TYPE_CROSS_LEFT, (string)MasterManager.MessageTexts.Find("OPTION_DISPLAY_AUDIO_VOLUME_DOWN").Text);
			Singleton<MenuManager>.Instance.SetButtonGuide(ButtonGuideMenu.ButtonIconType.TYPE_CROSS_RIGHT, (string)MasterManager.MessageTexts.Find("OPTION_DISPLAY_AUDIO_VOLUME_UP").Text);
			Singleton<MenuManager>.Instance.UpdateButtonGuide();
			this.StartAduioSettingsMenu();
			this.CheckInput();
			Singleton<MenuManager>.Instance.MenuSequenceNext(this, null, null);
		}

		public override void MenuUpdate()
		{
			// In the dungeon, the system menu button, the release of the controller cancel button,
			// or the keyboard cancel closes the menu before the base update runs.
			if (Singleton<MenuManager>.Instance.GetSceneID() == MenuManager.SceneID.DUNGEON && (Input.GetButtonDown("OpenSystemMenu") || Input.GetButtonUp(GameManager.GetControllerButtonCancel()) || Input.GetButtonDown("Cancel KeyBoard")))
			{
				base.MenuClose();
			}
			base.MenuUpdate();
		}

		public override void MenuEnd()
		{
			this.ReleaseCursorLock();
			// A changed actor is loaded only outside the dungeon. The coroutine then advances the
			// sequence itself, so this branch returns without advancing it.
			if (Singleton<MenuManager>.Instance.GetSceneID() != MenuManager.SceneID.DUNGEON && Singleton<SoundManager>.Instance.GetVoiceType() != this._newVoiceType)
			{
				base.StartCoroutine(this.WaitVoiceResourcLoad(this._newVoiceType));
				return;
			}
			Singleton<MenuManager>.Instance.MenuSequenceNext(this, null, null);
		}

		public override void MenuFinish()
		{
			Singleton<MenuManager>.Instance.MenuSequenceNext(this, null, null);
		}

		public override void MenuDestroy()
		{
			Singleton<MenuManager>.Instance.MenuSequenceNext(this, null, null);
		}

		[SerializeField]
		private PlateGaugeController bgmGauge;

		[SerializeField]
		private PlateGaugeController seGauge;

		[SerializeField]
		private PlateGaugeController voiceGauge;

		[SerializeField]
		private SelectPlateController _dogVoiceMode;

		[SerializeField]
		private MenuText _menuTitle;

		[SerializeField]
		private MenuText _menuSubTitle;

		[SerializeField]
		private MenuText _bgmTitle;

		[SerializeField]
		private MenuText _seTitle;

		[SerializeField]
		private MenuText _voiceTitle;

		[SerializeField]
		private MenuText _dogVoiceTitle;

		[SerializeField]
		private SavingIcon _loadIcon;

		private int bgmLevel;

		private int seLevel;

		private int voiceLevel;

		private SoundManager.VoiceType _newVoiceType;

		private int[] _constVolumeSettings;

		private bool _initialized;
	}
}
