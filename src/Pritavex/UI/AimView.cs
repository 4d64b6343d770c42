/*
 * Runs the aiming screen used to pick a target for a vehicle weapon. Open chooses a weapon and
 * reports FORCE_CANCELED at once if the vehicle has none; otherwise StartAimSequence locks player
 * control, fades to black, creates the view from the "Aiming" prefab and starts the AimSequence
 * coroutine on it. The coroutine hides party members, creates one marker per enemy, fades in and
 * sets INTERACTABLE; while in that state, Update picks the marker nearest the screen centre and
 * turns input or battle state into DECIDED, CANCELED or FORCE_CANCELED. AimSequence then restores
 * the scene, passes the selection and final state to the callback, clears the open flag and
 * destroys the view. Static fields carry the open flag, last vehicle, weapon, skill and cached
 * prefab across openings.
 */
using Cinemachine;
using Pritavex.Battle;
using Pritavex.Character;
using Pritavex.Core;
using Pritavex.Interact;
using Pritavex.Item;
using Pritavex.Library;
using Pritavex.Master;
using Pritavex.Map;
using Pritavex.UI.Hud;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

namespace Pritavex.UI
{
	/// @file AimView.cs
	/// @brief 照準を合わせている間の処理を詰め込んだクラス
	public class AimView : MonoBehaviour
	{
		/// <summary>
		/// States of one aiming session: Update handles input only in INTERACTABLE, AimSequence
		/// waits until DECIDED, CANCELED or FORCE_CANCELED, and the callback receives the final
		/// state.
		/// </summary>
		public enum Sequence
		{
			CLOSED,         ///< 非表示中
			OPENNING,       ///< 表示中
			INTERACTABLE,   ///< 照準操作中
			WEAPON_MENU,    ///< 武器選択メニュー表示中
			DECIDED,        ///< 標準決定
			CANCELED,       ///< 操作キャンセル
			FORCE_CANCELED, ///< 強制キャンセル
		}

		/// <summary>
		/// False from the start of Open until AimSequence finishes, or until Open returns early on
		/// the no-weapon path.
		/// </summary>
		public static bool IsOpenable => !_isOpened;

		private const float FADE_DURATION = 0.3f; //!< フェードイン/アウト時間
		/// <summary>
		/// Seconds without aim input before the aiming sound is stopped, so short gaps in stick
		/// input do not stop and replay it.
		/// </summary>
		private const float INPUT_KEEP_TIME = 0.2f;

		static bool _isOpened;
		/// <summary>
		/// Remembered together with _activeWeapon so that reopening on the same vehicle reuses the
		/// last weapon while that vehicle still has it equipped.
		/// </summary>
		static VehicleEntity _lastVehicle = null;
		static ItemVehicleWeaponEntity _activeWeapon = null;
		/// <summary>
		/// Loaded from Resources on the first open and reused afterwards.
		/// </summary>
		static GameObject _prefab = null;
		/// <summary>
		/// Read by GetSkillRangeSkySpear; it holds the skill passed to the most recent Open.
		/// </summary>
		static SkillEntity _skillEntity;

		[SerializeField] private GameObject _reticle = null;        //<! レティクル (± marker)
		[SerializeField] private GameObject _markerOriginal = null; //<! インスタンス生成でレティクルを増やす
		[SerializeField] private CanvasGroup _canvasGroup = null;   //<! 乗り物 UI 全体のフェードで使う
		[SerializeField][Header("インフォメーション表示用コンポーネント")] protected ActionMenuInformation _InformationComponent;


		private Sequence _sequence = Sequence.CLOSED;
		private UnityAction<SelectionInfo, Sequence> _callback = null;

		private SelectionInfo _selectionInfo = null;

		private ReferenceHelper _actor;
		private List<AimViewMarker> _markers = null;
		private GameObject _rangeEffect = null;

		/// <summary>
		/// True between posting Play_Aiming and posting Stop_Aiming; _noInputTime counts real time
		/// without input while this is true.
		/// </summary>
		private bool _isMoveing = false;
		private float _noInputTime = 0f;
		/// <summary>
		/// The nearest marker found in the previous frame, compared in Update so the info panel,
		/// range effect and target sound react only when the nearest marker changes.
		/// </summary>
		private AimViewMarker _lastFrameActiveMarker;

		public static void Open(VehicleBrain vehicle, SkillEntity skillEntity, UnityAction<SelectionInfo, Sequence> callback, ItemVehicleWeaponEntity decidedWeapon = null)
		{
			_isOpened = true;

			var givenVehicle = vehicle.GetEntity();
			ItemVehicleWeaponEntity givenWeapon = null;
			// Contactables are disabled before the weapon check, so the FORCE_CANCELED path
			// enables them again and clears _isOpened before returning.
			ContactableBase.DisableAll();
			// Weapon priority: an explicitly decided weapon, then the previous weapon if the same
			// vehicle still equips it, then the vehicle's first weapon through ReadyWeapon.
			if (decidedWeapon != null) {
				givenWeapon = decidedWeapon;
			}
			else if (_lastVehicle == givenVehicle &&
				_activeWeapon != null &&
				givenVehicle.IsEquipWeapon(_activeWeapon)) {
				givenWeapon = _activeWeapon;
			}

			_skillEntity = skillEntity;
			_lastVehicle = givenVehicle;
			// _lastVehicle is assigned just above because ReadyWeapon falls back to that vehicle's
			// weapons.
			_activeWeapon = ReadyWeapon(givenWeapon);
			// 武器が無い場合は強制キャンセル
			if (_activeWeapon == null) {
				callback.Invoke(null, Sequence.FORCE_CANCELED);
				_isOpened = false;
				ContactableBase.EnableAll();
				return;
			}

			StartAimSequence(vehicle, callback, _activeWeapon);
		}

		/// <summary>
		/// Returns the given weapon, or the first weapon of _lastVehicle when none is given; the
		/// result is null if that vehicle has no weapons.
		/// </summary>
		private static ItemVehicleWeaponEntity ReadyWeapon(ItemVehicleWeaponEntity weapon)
		{
			ItemVehicleWeaponEntity ret = null;
			if (weapon != null) {
				ret = weapon;
			}
			else {
				ret = _lastVehicle.GetAllWeapons().FirstOrDefault();
			}

			return ret;
		}

		private static void StartAimSequence(VehicleBrain vehicle, UnityAction<SelectionInfo, Sequence> callback, ItemVehicleWeaponEntity weapon)
		{
			// Control stays locked until the end of AimSequence.
			GameManager.Instance.LockPlayerControl();
			FadeSystem.Instance.SwitchMode(FadeSystem.Mode.OVERLAY);
			// The view is created in the fade-out callback, so it is built while the screen is
			// black.
			FadeSystem.Instance.FadeOut(FADE_DURATION, Color.black, () => {
				// UiCanvas の第一階層に追加する
				if(_prefab == null)
				{
					_prefab = Resources.Load<GameObject>("Aiming");
				}
				var instance = Instantiate(_prefab, PerspectiveCanvas.Instance.transform.GetChild(0));

				// As the first sibling it is drawn behind the other children of that canvas node.
				instance.transform.SetAsFirstSibling();
				var child = instance.GetComponent<AimView>();
				child._sequence = Sequence.OPENNING;
				child._callback = callback;
				child._actor = ReferenceHelper.Get(vehicle.gameObject, true, true);
				child._selectionInfo = null;
				// Kept invisible until AimSequence sets the alpha to 1 after the markers are set
				// up.
				child._canvasGroup.alpha = 0f;
				child._markers = new List<AimViewMarker>();
				// The template stays inactive; AimViewMarker.CreateFrom clones it and activates
				// each clone.
				child._markerOriginal.SetActive(false);
				child.StartCoroutine(child.AimSequence(vehicle));
			});
		}

		private IEnumerator AimSequence(VehicleBrain vehicle)
		{
			MiniMapController.Instance.RequestHide();
			CamController.Instance.ActivateAimViewCamera(vehicle.GetComponent<BattleBrainBase>());
			foreach(var item in GameManager.Instance.GetAllPartyMembers())
			{
				// 照準合わせ中の乗員キャラクター・味方キャラクターを非表示にする
				GameManager.Instance.FindHumanGameObject(item).GetComponent<CharacterDitherFade>().SetTemporaryHide(true);

				if (item.IsRiding)
				{
					var itemAssociatedVehicle = item.GetVehicle();
					GameManager.Instance.FindVehicleGameObject(itemAssociatedVehicle).GetComponent<CharacterDitherFade>().SetTemporaryHide(true);
				}
			}


			// A map jump sets FORCE_CANCELED through OnMapJump; the listener is removed during
			// cleanup.
			MapJumpManager.Instance.AddReleaseResourcesListener(OnMapJump);

			_canvasGroup.alpha = 1f;

			_markers.Clear();
			foreach (var battleBrain in BattleBrainBase.Enemies) {
				// An exception while creating a marker forces a cancel, but the loop goes on, and
				// markers created so far are still destroyed in cleanup.
				try {
					var skySpearEnhancedRange = GetSkillRangeSkySpear(_activeWeapon.MasterData.RangeDistance);
					var marker = AimViewMarker.CreateFrom(_markerOriginal, ReferenceHelper.Get(battleBrain.gameObject), _actor.CharacterBrain, skySpearEnhancedRange);
					_markers.Add(marker);
				}
				catch (Exception) {
					_sequence = Sequence.FORCE_CANCELED;
				}
			}

			// 3フレーム経過して初めて入力処理が可能
			for (int i = 0; i < 3; i++) {
				yield return null;
			}

			// インタラクタブル状態
			if (_sequence == Sequence.OPENNING) {
				yield return FadeSystem.Instance.FadeIn(FADE_DURATION);
				_sequence = Sequence.INTERACTABLE;
				yield return new WaitUntil(() => _sequence == Sequence.DECIDED || _sequence == Sequence.CANCELED || _sequence == Sequence.FORCE_CANCELED);
			}

			yield return FadeSystem.Instance.FadeOut(FADE_DURATION, Color.black);

			// A target that died between the decision and the end of the fade-out turns the result
			// into CANCELED.
			if (_sequence == Sequence.DECIDED && !_selectionInfo.selectTarget.IsAlive) {
				_sequence = Sequence.CANCELED;
			}

			// 復帰処理
			foreach (var item in GameManager.Instance.GetAllPartyMembers())
			{
				// 非表示にしていた乗員キャラクター・味方キャラクターを再表示にする
				GameManager.Instance.FindHumanGameObject(item).GetComponent<CharacterDitherFade>().SetTemporaryHide(false);
				if (item.IsRiding)
				{
					var itemAssociatedVehicle = item.GetVehicle();
					GameManager.Instance.FindVehicleGameObject(itemAssociatedVehicle).GetComponent<CharacterDitherFade>().SetTemporaryHide(false);
				}
			}

			// 射撃変更時は射撃したキャラクタをリードキャラクタにしておく
			if (_sequence == Sequence.DECIDED) {
				int index = GameManager.Instance.GetPartyIndex(vehicle.GetEntity().GetDriver().EntityId);
				GameManager.Instance.ChangeLeader(index);
			}

			if (_sequence == Sequence.DECIDED) {
				CamController.Instance.ActivateLockOnCamera(_selectionInfo.actionCharacter.BattleBrain, _selectionInfo.selectTarget.BattleBrain);
			}
			else {
				FieldController.Instance.ResetToDefaultCamera();
			}

			// Markers destroy themselves when their target dies, so entries can already be
			// destroyed and compare equal to null here.
			foreach (var marker in _markers) {
				if (null != marker) {
					Destroy(marker.gameObject);
				}
			}
			_markers.Clear();

			_reticle.SetActive(false);
			if (_rangeEffect != null) {
				Destroy(_rangeEffect);
				_rangeEffect = null;
			}

			MiniMapController.Instance.ReleaseHide();

			MapJumpManager.Instance.RemoveReleaseResourcesListener(OnMapJump);
			yield return FadeSystem.Instance.FadeIn(FADE_DURATION);

			FadeSystem.Instance.SwitchMode(FadeSystem.Mode.NON_OVERLAY);
			// Only a decided session passes its SelectionInfo; every other outcome reports null.
			if (_sequence != Sequence.DECIDED) {
				_selectionInfo = null;
			}
			// The callback runs after the fade-in but before _isOpened is cleared, so IsOpenable
			// is still false inside it.
			_callback.Invoke(_selectionInfo, _sequence);

			_isOpened = false;

			ContactableBase.EnableAll();
			GameManager.Instance.UnlockPlayerControl();

			Destroy(this.gameObject);
		}

		/// <summary>
		/// 崩壊、塔、街のどこかへマップジャンプしたとき、武器選択をやめて通常に戻る（Updateにも書けるが、無駄に何度も呼ばれるのでここで1回だけ行う）
		/// </summary>
		private void OnMapJump()
		{
			_sequence = Sequence.FORCE_CANCELED;
		}

		void Update()
		{
			// Outside INTERACTABLE, input is ignored and a playing aiming sound is stopped.
			if (_sequence != Sequence.INTERACTABLE) {
				if (_isMoveing) {
					_isMoveing = false;
					AkSoundEngine.PostEvent("Stop_Aiming", CamController.Instance.Camera.gameObject);
				}
				return;
			}

			EnemyBrain target = null;
			float nearest = float.MaxValue;
			AimViewMarker nearestMarker = null;
			// A marker wins when its distance is below both the best so far and
			// AIM_VIEW_RATICLE_RANGE; the previous winner is deactivated. Example with range 50: A
			// at 40 wins, B at 25 replaces it, C at 60 loses, so only B stays active.
			foreach (var marker in _markers) {
				if (null != marker) {
					var toClose = marker.GetDistanceFromReticle();
					if (toClose < nearest && toClose < Const.Get("AIM_VIEW_RATICLE_RANGE")) {
						nearest = toClose;
						target = (EnemyBrain)marker.Target.CharacterBrain;
						nearestMarker?.Activate(false);
						nearestMarker = marker;
						marker.Activate(true);
					}
					else {
						marker.Activate(false);
					}
				}
			}

			if (nearestMarker != null)
			{
				if(_lastFrameActiveMarker != nearestMarker)
				{
					//最も近いマーカーが変わったら、情報を表示
					_InformationComponent.Initialize((EnemyEntity)nearestMarker.Target.CharacterBrain.Entity, (EnemyBrain)nearestMarker.Target.CharacterBrain);
					//エネミーの情報と照準時の情報だが、UI共用してるのでokにしてる、名前が悪い
					_InformationComponent.SetInformationActive(true);
					// The old range effect is destroyed before a new one is made for the new
					// nearest target.
					if (_rangeEffect != null) {
						Destroy(_rangeEffect);
					}
					_rangeEffect = Utils.GenerateAttackAreaEffect(_activeWeapon.MasterData, _actor.BattleBrain, nearestMarker.Target.BattleBrain);
					AkSoundEngine.PostEvent("Play_Target", CamController.Instance.Camera.gameObject);
				}
			}
			else
			{
				// The info panel and range effect are removed only on the frame the last active
				// marker is lost.
				if (_lastFrameActiveMarker != null)
				{
					//表示していたマーカーが非表示になったので、情報を引っ込める
					_InformationComponent.ForceClose();
					if (_rangeEffect != null) {
						Destroy(_rangeEffect);
						_rangeEffect = null;
					}
				}
			}

			_lastFrameActiveMarker = nearestMarker;

			// An ongoing war or action overrides input and is checked before Decide and Cancel.
			if (BattleManager.IsInWar || BattleManager.IsAnyoneActioning()) {
				_sequence = Sequence.FORCE_CANCELED;
			}
			else if (Input.GetButtonDown("Decide") && _activeWeapon != null && target != null) {
				var weapon = _activeWeapon.MasterData;
				_selectionInfo = new SelectionInfo();
				_selectionInfo.actionType = ActionType.VEHICLE_ATTACK;
				_selectionInfo.actionCharacter = _actor;
				_selectionInfo.changeBoarding = false;
				_selectionInfo.data1 = _activeWeapon;
				_selectionInfo.selectTarget = ReferenceHelper.Get(target.gameObject);
				var skySpearEnhancedRange = GetSkillRangeSkySpear(weapon.RangeDistance);
				// The targets hit are collected from the weapon's shape and size around the chosen
				// target, using the skill-enhanced range.
				_selectionInfo.decidedTargets = AttackRangeTarget.FindTargetsInAttackRange(_actor.BattleBrain, _selectionInfo.selectTarget, weapon.RangeShapeType, weapon.RangeSize, skySpearEnhancedRange);
				_sequence = Sequence.DECIDED;
			}
			else if (Input.GetButtonDown("Cancel")) {
				_sequence = Sequence.CANCELED;
			}
			// カメラズーム
			if (Input.GetButton("Aim ZoomIn")) {
				CamController.Instance.ZoomInAimCamera();
			}
			else if (Input.GetButton("Aim ZoomOut")) {
				CamController.Instance.ZoomOutAimCamera();
			}

			// 移動アニメーション
			if (Input.GetAxisRaw("Aim Vertical") != 0f || Input.GetAxisRaw("Aim Horizontal") != 0f) {
				if (!_isMoveing) {
					_isMoveing = true;
					AkSoundEngine.PostEvent("Play_Aiming", CamController.Instance.Camera.gameObject);
				}
				_noInputTime = 0f;
			}
			else {
				if (_isMoveing) {
					_noInputTime += TimeManager.RealDeltaTime;
					if (_noInputTime > INPUT_KEEP_TIME) {
						_isMoveing = false;
						AkSoundEngine.PostEvent("Stop_Aiming", CamController.Instance.Camera.gameObject);
					}
				}
			}
		}

		/// <summary>
		/// Extends the range by a percentage only for the SKY_SPEAR skill; for example, base 100
		/// with parameter 20 gives 100 + 100 × 0.2 = 120. With no skill or another skill, the base
		/// value is returned.
		/// </summary>
		private float GetSkillRangeSkySpear(float baseDistance)
		{
			var range = baseDistance;
			if (_skillEntity != null && _skillEntity.MasterData.SkillId == "SKY_SPEAR")
			{
				range += range * (_skillEntity.GetParameter() / 100f);
			}
			return range;
		}
	}
}
