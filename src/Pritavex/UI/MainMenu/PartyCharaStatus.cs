/*
 * Shows one party member's status panel: name, portrait, job icon, level and HP gauge, plus the
 * last-used vehicle's name, SP gauge and 3D render. Setup fills the panel, and a null entity hides
 * every section. The public focus and defocus methods set the animator's "Type" parameter (1 when
 * focused, 2 when not) and start or stop flickering on either the vehicle or the human part. The
 * vehicle RawImage stays hidden while the model loads and is shown one frame after either load
 * callback fires.
 */
using System.Collections;
using Pritavex.Character;
using Pritavex.Core;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.U2D;

namespace Pritavex.UI.MainMenu
{
	public class PartyCharaStatus : MonoBehaviour
	{
		[SerializeField]
		private MenuCursorTarget _menuCursorTargetVehicle;
		public MenuCursorTarget MenuCursorTargetVehicle { get { return _menuCursorTargetVehicle; } set { _menuCursorTargetVehicle = value; } }
		[SerializeField]
		private MenuCursorTarget _menuCursorTargetHuman;
		public MenuCursorTarget MenuCursorTargetHuman { get { return _menuCursorTargetHuman; } set { _menuCursorTargetHuman = value; } }

		[SerializeField]
		private Animator _animator;
		[SerializeField]
		private RawImage ImageVehicle;
		[SerializeField]
		private MenuRenderVehicle _menuRenderVehicle;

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
		private TextMeshProUGUI _vehicleName;
		[SerializeField]
		private TextMeshProUGUI _spCurrent;
		[SerializeField]
		private TextMeshProUGUI _spMax;
		[SerializeField]
		private Image _spGauge;

		[SerializeField]
		private Animator _flickeringHuman;
		[SerializeField]
		private Animator _flickeringVehicle;

		[SerializeField]
		private GameObject _vehicle_Text_name;
		[SerializeField]
		private GameObject _vehicle_SP;
		[SerializeField]
		private GameObject _vehicle_Gauge_bar_pivot;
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

		[Header("ボーディングメニュー用")]
		[SerializeField]
		private Animator _popUp_BoardingAnimator;
		public Animator PopUpBoardingAnimator { get { return _popUp_BoardingAnimator; } }
		[SerializeField]
		[Header("リストコントローラ：乗り降り")]
		private ListController _listControllerBoarding;
		public ListController ListControllerBoarding { get { return _listControllerBoarding; } }

		[Header("デッキアップメニュー用")]
		[SerializeField]
		private Animator _popUp_IBVehicleAnimator;
		public Animator PopUpIBVehicleAnimator { get { return _popUp_IBVehicleAnimator; } }
		[SerializeField]
		private Animator _popUp_IBHumanAnimator;
		public Animator PopUpIBHumanAnimator { get { return _popUp_IBHumanAnimator; } }

		[SerializeField]
		[Header("リストコントローラ：車")]
		private ListController _listControllerVehicle;
		public ListController ListControllerVehicle { get { return _listControllerVehicle; } }
		[SerializeField]
		[Header("リストコントローラ：人間")]
		private ListController _listControllerHuman;
		public ListController ListControllerHuman { get { return _listControllerHuman; } }

		/// <summary>
		/// The entity from the last Setup call, compared there to skip reloading the name and job
		/// icon for the same member.
		/// </summary>
		private HumanEntity _humanEntity;
		public HumanEntity HumanEntity { get { return _humanEntity; } }

		void OnEnable()
		{
			// Each time the panel is enabled it returns to the unfocused look with both flickers
			// stopped.
			this._animator.SetInteger("Type", 2);
			UiUtils.FlickeringEnd(_flickeringVehicle);
			UiUtils.FlickeringEnd(_flickeringHuman);
		}

		public void Setup(HumanEntity humanEntity, UnityEngine.Vector3 render3DPos, bool vehicleUpdate = false)
		{
			// Clears the previous vehicle render first, on the null path too.
			this._menuRenderVehicle.ClearRender3D();
			if (humanEntity == null)
			{
				ImageVehicle.gameObject.SetActive(false);
				_humanEntity = null;
				_vehicle_Text_name.gameObject.SetActive(false);
				_vehicle_SP.gameObject.SetActive(false);
				_vehicle_Gauge_bar_pivot.gameObject.SetActive(false);
				_human_Image_layout.gameObject.SetActive(false);
				_human_Name.gameObject.SetActive(false);
				_human_ParamHeader.gameObject.SetActive(false);
				_human_ParamValue.gameObject.SetActive(false);
				_human_Gauge_bar_pivot.gameObject.SetActive(false);
				return;
			}

			// Only the name and job icon depend on the entity changing; the portrait, level, HP
			// and vehicle section below are refreshed on every call.
			if (_humanEntity != humanEntity)
			{
				this._humanEntity = humanEntity;
				this._pcName.text = humanEntity.PublicName;
				this._jobIcon.sprite = this._jobIconsTexturesAtlas.GetSprite(
					Singleton<MasterManager>.Instance.Jobs.Find(_humanEntity.JobId).ImageMenuTop
				);
				this._jobIcon.SetNativeSize();
				this._jobIcon.gameObject.SetActive(true);
			};
			
			// The portrait sprite name goes through UiUtils.GetCharactorSpriteName, unlike
			// PartyDogStatus, which uses ImageMenuTop directly.
			string charactorSpriteName = UiUtils.GetCharactorSpriteName(Singleton<MasterManager>.Instance.CharaModels.Find(_humanEntity.PcId).ImageMenuTop);
			this._pcImage.sprite = this._mainMenuCharaImageTexturesAtlas.GetSprite(charactorSpriteName);
			this._pcImage.SetNativeSize();
			this._pcImage.gameObject.SetActive(true);
			this._level.text = this._humanEntity.Level.ToString();
			this._hpCurrent.text = humanEntity.Hp.ToString();
			this._hpMax.text = humanEntity.HpMax.ToString();
			// Example: 30 HP of 120 fills the gauge to 0.25; HP above the maximum is clamped to 1.
			this._hpGauge.fillAmount = Mathf.Clamp((humanEntity.Hp / (float)humanEntity.HpMax), 0.0f, 1.0f);
			_human_Image_layout.gameObject.SetActive(true);
			_human_Name.gameObject.SetActive(true);
			_human_ParamHeader.gameObject.SetActive(true);
			_human_ParamValue.gameObject.SetActive(true);
			_human_Gauge_bar_pivot.gameObject.SetActive(true);
			// With no last vehicle, the whole vehicle section is hidden.
			var vehicle = _humanEntity.GetLastVehicle();
			if (vehicle != null) {
				this._vehicleName.text = vehicle.VehicleName;
				this._spCurrent.text = vehicle.Sp.ToString();
				this._spMax.text = vehicle.SpMax.ToString();
				this._spGauge.fillAmount = Mathf.Clamp((vehicle.Sp / (float)vehicle.SpMax), 0.0f, 1.0f);
				_vehicle_Text_name.gameObject.SetActive(true);
				_vehicle_SP.gameObject.SetActive(true);
				_vehicle_Gauge_bar_pivot.gameObject.SetActive(true);
				// Kept hidden until the load callbacks enable it through LoadCompleteCroutine.
				ImageVehicle.gameObject.SetActive(false);
				// The field of view comes from the STATUS_MENU_VEHICLE_FOV constant.
				this._menuRenderVehicle.LoadModel(vehicle, render3DPos, vehicleUpdate, LoadModelComplete, LoadedModel, Const.GetInt("STATUS_MENU_VEHICLE_FOV"));
			}
			else
			{
				_vehicle_Text_name.gameObject.SetActive(false);
				_vehicle_SP.gameObject.SetActive(false);
				_vehicle_Gauge_bar_pivot.gameObject.SetActive(false);
				ImageVehicle.gameObject.SetActive(false);
			}
		}

		public void ClearRender3D()
		{
			this._menuRenderVehicle.ClearRender3D();
		}

		void OnFocusCommon()
		{
			this._animator.SetInteger("Type", 1);
		}

		void OnDefocusCommon()
		{
			this._animator.SetInteger("Type", 2);
		}

		public void OnFocusVehicle()
		{
			OnFocusCommon();
			UiUtils.FlickeringStart(_flickeringVehicle);
		}

		public void OnDefocusVehicle()
		{
			OnDefocusCommon();
			UiUtils.FlickeringEnd(_flickeringVehicle);
		}

		public void OnFocusHuman()
		{
			OnFocusCommon();
			UiUtils.FlickeringStart(_flickeringHuman);
		}

		public void OnDefocusHuman()
		{
			OnDefocusCommon();
			UiUtils.FlickeringEnd(_flickeringHuman);
		}

		/// <summary>
		/// Releases the vehicle render when the panel is destroyed.
		/// </summary>
		void OnDestroy()
		{
			this._menuRenderVehicle.ClearRender3D();
		}

		/// <summary>
		/// LoadModelComplete and LoadedModel both end in the same coroutine, which shows the image
		/// one frame later.
		/// </summary>
		void LoadModelComplete(bool updateFlag)
		{
			StartCoroutine(LoadCompleteCroutine(false));
		}

		void LoadedModel()
		{
			StartCoroutine(LoadCompleteCroutine(true));
		}

		IEnumerator LoadCompleteCroutine(bool loaded)
		{
			// Waits one frame before enabling the vehicle RawImage.
			yield return null;
			this.ImageVehicle.gameObject.SetActive(true);
		}

		public void UpdateVehicleName()
		{
			// Refreshes only the vehicle name; with no entity or no vehicle, the text keeps its
			// old value.
			var vehicle = this._humanEntity != null ? this._humanEntity.GetLastVehicle() : null;
			if (vehicle != null)
			{
				this._vehicleName.text = vehicle.VehicleName;
			}
		}
	}
}
