/*
 * Shows the status panel of a party member that has no vehicle: name, portrait, job icon, level
 * and HP gauge. Setup fills the panel, and a null entity hides the human sections. The cursor
 * target's focus and defocus events are wired in Start, where they set the animator's "Type"
 * parameter (1 when focused, 2 when not) and start or stop the flicker.
 */
using Pritavex.Character;
using Pritavex.Core;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.U2D;

namespace Pritavex.UI.MainMenu
{
	public class PartyDogStatus : MonoBehaviour
	{
		[SerializeField]
		private MenuCursorTarget _menuCursorTargetDog;

		[SerializeField]
		private Animator _animator;

		[SerializeField]
		private SpriteAtlas _mainMenuCharaImageTexturesAtlas;
		[SerializeField]
		private SpriteAtlas _jobIconsTexturesAtlas;
		[SerializeField]
		private TextMeshProUGUI _pcName;
		[SerializeField]
		private Image _pcImage;
		[SerializeField]
		private Image _jobIcon;
		[SerializeField]
		private TextMeshProUGUI _level;
		[SerializeField]
		private TextMeshProUGUI _hpCurrent;
		[SerializeField]
		private TextMeshProUGUI _hpMax;
		[SerializeField]
		private Image _hpGauge;
		[SerializeField]
		private Animator _flickering;
		[SerializeField]
		private GameObject _human_Image_layout;
		[SerializeField]
		private GameObject _human_Name;
		[SerializeField]
		private GameObject _human_ParamHeader;
		[SerializeField]
		private GameObject _human_ParamValue;
		[SerializeField]
		private GameObject _human_Gauge_bar_pivot;

		private HumanEntity _humanEntity;
		public HumanEntity HumanEntity { get { return _humanEntity; } }

		void Start()
		{
			// The sender argument is ignored; each event just calls the matching public handler.
			this._menuCursorTargetDog.OnFocus.AddListener(new UnityAction<MenuCursorTarget>((sendor) => { OnFocusDog(); }));
			this._menuCursorTargetDog.OnDefocus.AddListener(new UnityAction<MenuCursorTarget>((sendor) => { OnDefocusDog(); }));
		}

		void OnEnable()
		{
			// Each time the panel is enabled it returns to the unfocused look with the flicker
			// stopped.
			this._animator.SetInteger("Type", 2);
			UiUtils.FlickeringEnd(_flickering);
		}

		public void Setup(HumanEntity humanEntity)
		{
			if (humanEntity == null)
			{
				_humanEntity = null;
				_human_Image_layout.gameObject.SetActive(false);
				_human_Name.gameObject.SetActive(false);
				_human_ParamHeader.gameObject.SetActive(false);
				_human_ParamValue.gameObject.SetActive(false);
				_human_Gauge_bar_pivot.gameObject.SetActive(false);
				return;
			}
			// Unlike PartyCharaStatus, every field is refreshed on each call, whether or not the
			// entity changed.
			this._humanEntity = humanEntity;
			this._pcName.text = humanEntity.PublicName;
			// ImageMenuTop is used directly as the sprite name, with no conversion through
			// UiUtils.
			this._pcImage.sprite = this._mainMenuCharaImageTexturesAtlas.GetSprite(
				Singleton<MasterManager>.Instance.CharaModels.Find(_humanEntity.PcId).ImageMenuTop
			);
			this._pcImage.SetNativeSize();
			this._pcImage.gameObject.SetActive(true);
			this._jobIcon.sprite = this._jobIconsTexturesAtlas.GetSprite(
				Singleton<MasterManager>.Instance.Jobs.Find(_humanEntity.JobId).ImageMenuTop
			);
			this._jobIcon.SetNativeSize();
			this._jobIcon.gameObject.SetActive(true);
			this._level.text = this._humanEntity.Level.ToString();
			this._hpCurrent.text = humanEntity.Hp.ToString();
			this._hpMax.text = humanEntity.HpMax.ToString();
			// Example: 45 HP of 90 fills the gauge to 0.5; the ratio is clamped to the range 0 to
			// 1.
			this._hpGauge.fillAmount = Mathf.Clamp((humanEntity.Hp / (float)humanEntity.HpMax), 0.0f, 1.0f);
			_human_Image_layout.gameObject.SetActive(true);
			_human_Name.gameObject.SetActive(true);
			_human_ParamHeader.gameObject.SetActive(true);
			_human_ParamValue.gameObject.SetActive(true);
			_human_Gauge_bar_pivot.gameObject.SetActive(true);
		}

		public void OnFocusDog()
		{
			this._animator.SetInteger("Type", 1);
			UiUtils.FlickeringStart(_flickering);
		}

		public void OnDefocusDog()
		{
			this._animator.SetInteger("Type", 2);
			UiUtils.FlickeringEnd(_flickering);
		}
	}
}
