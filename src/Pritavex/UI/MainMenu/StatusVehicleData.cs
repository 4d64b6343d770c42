/*
 * Fills a main-menu status panel for one VehicleEntity with chassis text, gauge bars and
 * attribute-resistance rows, and shows its 3D model through MenuRenderVehicle. SetUpParameter
 * binds the entity and calls UpdateParameter, which computes the current totals with SetStatus and
 * keeps them in _beforeVehicle as the baseline. The preview methods (change, remove, reinforce,
 * mount and socket open or close) build edited copies of the equipped lists, compute a second
 * VehicleStatusParam, and ComparisonParameter draws each difference against _beforeVehicle with
 * blue and red overlays and signed labels. Because of this, _beforeVehicle must be set by
 * UpdateParameter or SetVehicle before any preview runs. Model loading can be delayed by half a
 * second through a coroutine, the panel image appears one frame after the renderer's callback, and
 * Update spins the model from a camera axis.
 */
using Pritavex.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Pritavex.Item;
using Pritavex.Master;
using Pritavex.Library;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Pritavex.Character;

namespace Pritavex.UI.MainMenu
{
    /// <summary>
    /// Serialized references below are assigned in the Unity inspector; the methods use them
    /// without null checks, so each one must be set before the methods that read it run.
    /// </summary>
    public class StatusVehicleData : MonoBehaviour
    {
        // UI参照用変数
        [SerializeField] MenuRenderVehicle _menuRenderVehicle = null;
        /// <summary>
        /// Hidden by SetUpParameter while a model loads; LoadCompleteCroutine turns it back on one
        /// frame after either renderer callback fires.
        /// </summary>
        [SerializeField] UnityEngine.UI.RawImage ImageVehicle = null;

        // パラメータ上
        [SerializeField] TextMeshProUGUI _textCaharaName = null;
        /// <summary>
        /// Shows MasterData.PublicName, while _textCaharaName shows the entity's VehicleName.
        /// </summary>
        [SerializeField] TextMeshProUGUI _textCaharaID = null;
        /// <summary>
        /// Shows the master BaseHp rather than the current SP, which goes to _textCurrentSP.
        /// </summary>
        [SerializeField] TextMeshProUGUI _textChassisSP = null;
        /// <summary>
        /// Shows the entity's own Defence only; _textDEF shows the total that includes weapons,
        /// engines and custom changes.
        /// </summary>
        [SerializeField] TextMeshProUGUI _textChassisDEF = null;
        [SerializeField] TextMeshProUGUI _textChassisDodge = null;
        /// <summary>
        /// Shows ChassisWeight with the "F" format and a "t" suffix.
        /// </summary>
        [SerializeField] TextMeshProUGUI _textChassisWEIGHT = null;
        /// <summary>
        /// Filled from RequestDamagedCondition in SetUpParameter, with a text material chosen per
        /// damage level.
        /// </summary>
        [SerializeField] TextMeshProUGUI _textChassisBreak = null;
        /// <summary>
        /// UpdateParameter writes indexes 0 to 4, so this array needs at least five entries, and
        /// _vehicleEntity.Mounts needs at least five as well.
        /// </summary>
        [SerializeField] TextMeshProUGUI[] _textMountWeapons = null;
        /// <summary>
        /// Shows how many entries of _vehicleEntity.Sockets report IsOpen.
        /// </summary>
        [SerializeField] TextMeshProUGUI _textChassisSlot = null;
        /// <summary>
        /// Fill is current SP divided by max SP, clamped to 0..1.
        /// </summary>
        [SerializeField] Image _gaugebar_barSP = null;
        /// <summary>
        /// For ATK and DEF the Normal, Blue and Red bars overlap: Normal holds the lower of the
        /// before and after values, and Blue (gain) or Red (loss) reaches up to the higher one.
        /// </summary>
        [SerializeField] Image _gaugebar_barATK_Normal = null;
        [SerializeField] Image _gaugebar_barATK_Blue = null;
        [SerializeField] Image _gaugebar_barATK_Red = null;
        [SerializeField] Image _gaugebar_barDEF_Normal = null;
        [SerializeField] Image _gaugebar_barDEF_Blue = null;
        [SerializeField] Image _gaugebar_barDEF_Red = null;
        /// <summary>
        /// For weight, Blue marks the gap in either direction of the weight-to-capacity ratio, and
        /// Red is only used as a full bar when weight exceeds load capability.
        /// </summary>
        [SerializeField] Image _gaugebar_barWEIGHT_Normal = null;
        [SerializeField] Image _gaugebar_barWEIGHT_Blue = null;
        [SerializeField] Image _gaugebar_barWEIGHT_Red = null;

        /// <summary>
        /// Current SP value as text; paired with _textMaxSP.
        /// </summary>
        [SerializeField] TextMeshProUGUI _textCurrentSP = null;
        [SerializeField] TextMeshProUGUI _textMaxSP = null;

        /// <summary>
        /// Each ByEquipment value and its ByEquipmentText label form a pair that
        /// ComparisonParameter colours together and that HideEquipment and ShowEquipment toggle
        /// together.
        /// </summary>
        [SerializeField] TextMeshProUGUI _textSPByEquipment = null;
        [SerializeField] TextMeshProUGUI _textSPByEquipmentText = null;
        /// <summary>
        /// Shows attack plus secretAim, the same sum used for the ATK gauge.
        /// </summary>
        [SerializeField] TextMeshProUGUI _textATK = null;
        /// <summary>
        /// The only skill label that gets a real value: ComparisonParameter writes the after-state
        /// secretAim here, while the DEF, WEIGHT and loading-capacity skill labels are written as
        /// +0.
        /// </summary>
        [SerializeField] TextMeshProUGUI _textATKBySkill = null;
        [SerializeField] TextMeshProUGUI _textATKBySkillText = null;
        [SerializeField] TextMeshProUGUI _textATKByEquipment = null;
        [SerializeField] TextMeshProUGUI _textATKByEquipmentText = null;
        [SerializeField] TextMeshProUGUI _textDEF = null;
        [SerializeField] TextMeshProUGUI _textDEFBySkill = null;
        [SerializeField] TextMeshProUGUI _textDEFBySkillText = null;
        [SerializeField] TextMeshProUGUI _textDEFByEquipment = null;
        [SerializeField] TextMeshProUGUI _textDEFByEquipmentText = null;

        [SerializeField] TextMeshProUGUI _textWEIGHT = null;
        [SerializeField] TextMeshProUGUI _textWEIGHTBySkill = null;
        [SerializeField] TextMeshProUGUI _textWEIGHTBySkillText = null;
        [SerializeField] TextMeshProUGUI _textWEIGHTByEquipment = null;
        [SerializeField] TextMeshProUGUI _textWEIGHTByEquipmentText = null;
        /// <summary>
        /// Shows the total engine load capability from SetStatus with the "F" format.
        /// </summary>
        [SerializeField] TextMeshProUGUI _textLoadingCapacity = null;
        [SerializeField] TextMeshProUGUI _textLoadingCapacityBySkill = null;
        [SerializeField] TextMeshProUGUI _textLoadingCapacityBySkillText = null;
        [SerializeField] TextMeshProUGUI _textLoadingCapacityByEquipment = null;
        [SerializeField] TextMeshProUGUI _textLoadingCapacityByEquipmentText = null;

        /// <summary>
        /// Index order of every resistance array matches UpdateResistances: fire, lightning, sonic,
        /// cold, beam, so each array needs five entries; only the Strong set is filled and shown,
        /// and the Weak parents are switched off.
        /// </summary>
        [SerializeField, Header("属性耐性親オブジェ通常")] GameObject[] _attributeResistancesStrong = null;
        [SerializeField, Header("属性耐性親オブジェ弱点")] GameObject[] _attributeResistancesWeak = null;
        [SerializeField, Header("属性耐性のバー通常")] Image[] _barAttributeResistancesStrong = null;
        [SerializeField, Header("属性耐性のバー弱点")] Image[] _barAttributeResistancesWeak = null;
        [SerializeField, Header("属性耐性のアイコン通常")] Image[] _iconAttributeResistancesStrong = null;
        [SerializeField, Header("属性耐性のアイコン弱点")] Image[] _iconAttributeResistancesWeak = null;
        [SerializeField, Header("属性耐性の数値通常")] TextMeshProUGUI[] _textAttributeResistancesStrong = null;
        [SerializeField, Header("属性耐性の数値弱点")] TextMeshProUGUI[] _textAttributeResistancesWeak = null;

        [Header("Material")]
        [SerializeField] Material _text_Blue = null;
        [SerializeField] Material _text_Red = null;
        [SerializeField] Material _text_Normal = null;

        /// <summary>
        /// These materials colour the damage-condition text chosen in SetUpParameter.
        /// </summary>
        [SerializeField] Material _materialTextRed = null;
        [SerializeField] Material _materialTextOrange = null;
        [SerializeField] Material _materialTextYellow = null;
        [SerializeField] Material _materialTextNormal = null;

        /// <summary>
        /// Prefab instantiated as a child of the selected mount by SetSelectMount.
        /// </summary>
        [SerializeField] private GameObject _mountCursor = null;

        /// <summary>
        /// 現在の機体。
        /// </summary>
        VehicleEntity _vehicleEntity = null;
        /// <summary>
        /// メニュー表示用の機体インスタンス。
        /// </summary>
        VehicleBrain _vehicleImageInstance = null;
        /// <summary>
        /// 装備変更前のステータス。
        /// </summary>
        VehicleStatusParam _beforeVehicle = new VehicleStatusParam();
        /// <summary>
        /// 装備変更後のステータス。
        /// </summary>
        VehicleStatusParam _afterVehicle = null;
        /// <summary>
        /// モデル読み込みのコルーチン。
        /// </summary>
        Coroutine _lordModelCoroutine = null;

        /// <summary>
        /// The cursor instance made from _mountCursor; it is destroyed before a new one is made, so
        /// this component keeps at most one alive.
        /// </summary>
        private GameObject _mountArrowObject = null;
        /// <summary>
        /// Accumulated Y angle in degrees that Update applies to the model each frame;
        /// SetUpParameter resets it to 0, so a newly shown vehicle starts at angle zero.
        /// </summary>
        private float _autoRotationWait = 0f;

        /// <summary>
        /// 初期化時に付けられます。
        /// </summary>
        public VehicleEntity VehicleEntity => _vehicleEntity;

        /// <summary>
        /// Runs once when the component first wakes; Init leaves the panel hidden with all
        /// comparison labels off until SetUpParameter activates it.
        /// </summary>
        private void Awake()
        {
            Init();
        }

        /// <summary>
        /// 初期化処理
        /// </summary>
        private void Init()
        {
            // Clears every delta label and Blue/Red overlay bar so no stale comparison shows when
            // the panel first opens.
            HideEquipment(StatusElement.ALL);
            gameObject.SetActive(false);
        }


        /// <summary>
        /// updateModel is passed unchanged to MenuRenderVehicle.LoadModel; delayLoading chooses the
        /// LoadModel coroutine, which waits half a second first, instead of loading at once.
        /// </summary>
        public void SetUpParameter(VehicleEntity vehicleEntity, bool updateModel = false, bool delayLoading = false)
        {
            // A null entity throws before any UI changes, leaving the previously bound entity and
            // panel untouched.
            _vehicleEntity = vehicleEntity ?? throw new ArgumentNullException("VehicleEntity must not null.");
            gameObject.SetActive(true);


            // MD表示系
            _textCaharaID.text = string.Format("{0}", _vehicleEntity.MasterData.PublicName);

            //; 大破以上で色変更
            switch (_vehicleEntity.RequestDamagedCondition())
            {
                // NORMAL uses the normal material, SMALL_BROKEN and MEDIUM_BROKEN share yellow,
                // and LARGE_BROKEN uses red.
                case BrokenVehiclePartUtils.DamagedCondition.NORMAL:
                    _textChassisBreak.text = string.Format("{0}", TextUtils.GetMessage("ui_110_00_0051"));
                    _textChassisBreak.fontMaterial = _materialTextNormal;
                    break;
                case BrokenVehiclePartUtils.DamagedCondition.SMALL_BROKEN:
                    _textChassisBreak.text = string.Format("{0}", TextUtils.GetMessage("ui_110_00_0052"));
                    _textChassisBreak.fontMaterial = _materialTextYellow;
                    break;
                case BrokenVehiclePartUtils.DamagedCondition.MEDIUM_BROKEN:
                    _textChassisBreak.text = string.Format("{0}", TextUtils.GetMessage("ui_110_00_0053"));
                    _textChassisBreak.fontMaterial = _materialTextYellow;
                    break;
                case BrokenVehiclePartUtils.DamagedCondition.LARGE_BROKEN:
                    _textChassisBreak.text = string.Format("{0}", TextUtils.GetMessage("ui_110_00_0054"));
                    _textChassisBreak.fontMaterial = _materialTextRed;
                    break;
                // Any other condition leaves the text and material from the previous vehicle in
                // place.
                default:
                    break;
            }

            // Passing false fills text and gauges but skips the mount-model refresh block, since
            // the menu model is reloaded below in either branch.
            UpdateParameter(false);
            // Kept hidden until LoadCompleteCroutine shows it after the model load reports back.
            ImageVehicle.gameObject.SetActive(false);

            if (delayLoading)
            {
                // A still-waiting delayed load from an earlier call is stopped, so only the latest
                // call's load reaches the renderer.
                if (_lordModelCoroutine != null)
                {
                    StopCoroutine(this._lordModelCoroutine);
                }
                _lordModelCoroutine = StartCoroutine(this.LoadModel(updateModel));
            }
            else 
            {
                // Both callbacks end in LoadCompleteCroutine: LoadModelComplete refreshes the
                // parameters first, LoadedModel only shows the image.
                _menuRenderVehicle.LoadModel(_vehicleEntity, Pritavex.Core.Const.UI_RENDER3D_POS_STATUS_VEHICLE, updateModel, this.LoadModelComplete, this.LoadedModel, -1);
            }
            // Resets the manual rotation so the new model starts at a Y angle of 0.
            _autoRotationWait = 0f;
        }

        /// <summary>
        /// パラメーターを更新する
        /// </summary>
        public void UpdateParameter(bool mountUpdateFlag = true)
        {
            // Shared maximum for the ATK and DEF gauges; for example an ATK of 150 with a maximum
            // of 300 fills 0.5.
            int maxParam = Const.GetInt("PARAMETER_MAX_1");

            // Clears the labels and overlays of any earlier comparison; the Normal bars and main
            // values are rewritten below.
            HideEquipment();

            // シャシー
            _textChassisSP.text = string.Format("{0}", _vehicleEntity.MasterData.BaseHp);
            _textChassisDEF.text = string.Format("{0}", _vehicleEntity.Defence);
            _textChassisDodge.text = string.Format("{0}%", _vehicleEntity.Dodge);
            _textChassisWEIGHT.text = string.Format("{0:F}t", _vehicleEntity.ChassisWeight);

            // Counts open sockets only; closed sockets are not shown in the slot count.
            int numberOnMount = 0;
            foreach (var m in _vehicleEntity.Sockets)
            {
                if (m.IsOpen) { numberOnMount++; }
            }
            _textChassisSlot.text = string.Format("{0}", numberOnMount);

            //. 描画
            if (mountUpdateFlag)
            {
                // Each refresh sits in its own try so an ArgumentException from it leaves the rest
                // of UpdateParameter running; other exception types still propagate.
                try
                {
                    // The vehicle's object in the game world, which receives its weapon behaviours
                    // on the "Characters" layer.
                    VehicleBrain vehicleBrain = Singleton<GameManager>.Instance.FindVehicleGameObject(_vehicleEntity);
                    if (vehicleBrain != null)
                    {
                        var behavior = vehicleBrain.GetComponent<VehicleBehavior>();
                        // Weapon behaviours are replaced only inside the completion callback,
                        // after RefreshMountModels has rebuilt the mount models.
                        behavior.RefreshMountModels(() =>
                        {
                            behavior.ReplaceAllWeaponBehavior(_vehicleEntity, () => { }, layer : LayerMask.NameToLayer("Characters"));
                        });
                    }
                }
                catch (ArgumentException) { }

                try
                {
                    // The instance shown in the menu renderer; cached in _vehicleImageInstance and
                    // given its weapons on the "UI 3D" layer instead of "Characters".
                    _vehicleImageInstance = _menuRenderVehicle.GetVehicleBrain();
                    if (_vehicleImageInstance != null)
                    {
                        var behavior = _vehicleImageInstance.GetComponent<VehicleBehavior>();
                        behavior.RefreshMountModels(() =>
                        {
                            behavior.ReplaceAllWeaponBehavior(_vehicleEntity, null, layer: LayerMask.NameToLayer("UI 3D"));
                        });
                    }
                }
                catch (ArgumentException) { }
            }

            // マウントスロット
            for (int i = 0; i < 5; i++)
            {
                // Exactly five mounts are read; a type outside the four cases leaves that slot's
                // text unchanged from the previous vehicle.
                switch (_vehicleEntity.Mounts[i].Type)
                {
                    case MmItemVehicleWeapon.VehicleWeaponType.CANNON:
                        _textMountWeapons[i].text = string.Format("{0}", TextUtils.GetMessage("ui_110_10_0030"));
                        break;
                    case MmItemVehicleWeapon.VehicleWeaponType.MACHINE_GUN:
                        _textMountWeapons[i].text = string.Format("{0}", TextUtils.GetMessage("ui_110_10_0031"));
                        break;
                    case MmItemVehicleWeapon.VehicleWeaponType.SE:
                        _textMountWeapons[i].text = string.Format("{0}", TextUtils.GetMessage("ui_110_10_0032"));
                        break;
                    case MmItemVehicleWeapon.VehicleWeaponType.NONE:
                        _textMountWeapons[i].text = string.Format("{0}", TextUtils.GetMessage("ui_110_10_0033"));
                        break;
                    default:
                        break;
                }
            }
            // Also refreshed on its own by UpdateVehicleName.
            _textCaharaName.text = string.Format("{0}", _vehicleEntity.VehicleName);

            // SP
            _textCurrentSP.text = string.Format("{0}", _vehicleEntity.Sp);
            // SpMax is also the divisor for the SP gauge below.
            _textMaxSP.text = string.Format("{0}", _vehicleEntity.SpMax);

            //; いま機体につけている装備をとってくる
            List<ItemVehicleWeaponEntity> tmp_weapons = _vehicleEntity.GetAllWeapons(true, false);
            // The same (true, false) arguments are used by UpdateParameterReinforce and by the
            // open branches of the mount and socket previews, so those previews compare like with
            // like against this baseline.
            IReadOnlyList<ItemVehicleEngineEntity> tmp_engines = _vehicleEntity.GetAllEngines(true, false);
            IReadOnlyList<ItemVehicleTraitChipEntity> tmp_chips = _vehicleEntity.GetAllTraitChip(false);

            // ステータス値算出
            //. 強化値、カスタム値等は考慮外
            _beforeVehicle = SetStatus(tmp_weapons, tmp_engines, tmp_chips);

            // MAX = ATK+Secret
            _textATK.text = string.Format("{0}", _beforeVehicle.attack + _beforeVehicle.secretAim);
            // Unlike the chassis DEF text, this total includes each weapon's and engine's Defence
            // as summed by SetStatus.
            _textDEF.text = string.Format("{0}", _beforeVehicle.defense);
            // The "F" format prints the culture's default number of decimals, two in the invariant
            // culture.
            _textWEIGHT.text = string.Format("{0:F}", _beforeVehicle.weight);
            _textLoadingCapacity.text = string.Format("{0:F}", _beforeVehicle.engineLoadCapability);

            //. ゲージ
            //.. SP
            float tmp_GaugebarSP = _vehicleEntity.Sp / (float)_vehicleEntity.SpMax;
            //.. ATK
            float tmp_GaugebarATK = (_beforeVehicle.attack + _beforeVehicle.secretAim) / (float)maxParam;
            //.. DEF
            float tmp_GaugebarDEF = _beforeVehicle.defense / (float)maxParam;
            //.. WEIGHT
            float tmp_GaugebarWEIGHT = _beforeVehicle.weight / _beforeVehicle.engineLoadCapability;


            // For example SP 40 of 80 fills 0.5; the clamp keeps the bar inside 0..1.
            _gaugebar_barSP.fillAmount = Mathf.Clamp(tmp_GaugebarSP, 0, 1f);

            _gaugebar_barATK_Normal.fillAmount = Mathf.Clamp(tmp_GaugebarATK, 0, 1f);

            _gaugebar_barDEF_Normal.fillAmount = Mathf.Clamp(tmp_GaugebarDEF, 0, 1f);

            // 積載量オーバー時は赤ゲージで表示
            if (_beforeVehicle.weight > _beforeVehicle.engineLoadCapability)
            {
                // When overloaded the red bar is drawn full instead of at the ratio; for example
                // weight 12 with capacity 10 shows a full red bar, not 1.2.
                _gaugebar_barWEIGHT_Red.fillAmount = 1;
                _gaugebar_barWEIGHT_Red.gameObject.SetActive(true);
                _gaugebar_barWEIGHT_Normal.gameObject.SetActive(false);

            }
            else
            {
                // For example weight 6 with capacity 8 fills 0.75, and the red bar is hidden.
                _gaugebar_barWEIGHT_Normal.fillAmount = Mathf.Clamp(tmp_GaugebarWEIGHT, 0, 1f);
                _gaugebar_barWEIGHT_Red.gameObject.SetActive(false);
                _gaugebar_barWEIGHT_Normal.gameObject.SetActive(true);
            }


            // Resistance rows show the baseline here; ComparisonParameter redraws them from the
            // after state.
            UpdateResistances(_beforeVehicle);
        }


        /// <summary>
        /// Colours and fills one row per attribute from a VehicleStatusParam; fill is the value
        /// divided by PARAMETER_MAX_RESISTANCE.
        /// </summary>
        private void UpdateResistances(VehicleStatusParam param)
        {
            // 機体属性耐性
            int maxParam = Const.GetInt("PARAMETER_MAX_RESISTANCE");
            int material_resistancesFire = param.resistancesFire;
            int material_resistancesLightning = param.resistancesLightning;
            int material_resistancesSonic = param.resistancesSonic;
            int material_resistancesCold = param.resistancesCold;
            int material_resistancesBeam = param.resistancesBeam;

            // The order of these additions fixes which UI slot each attribute lands in, so it must
            // match the inspector arrays.
            List<int> listResistances = new List<int>();
            listResistances.Add(material_resistancesFire);
            listResistances.Add(material_resistancesLightning);
            listResistances.Add(material_resistancesSonic);
            listResistances.Add(material_resistancesCold);
            listResistances.Add(material_resistancesBeam);

            for (int i = 0; i < listResistances.Count; i++)
            {
                // Below ATTRIBUTE_RESISTANCE_WEAK is red and above ATTRIBUTE_RESISTANCE_STRONG is
                // blue; both tests are strict, so a value equal to either threshold is drawn
                // normal.
                if (listResistances[i] < Const.GetInt("ATTRIBUTE_RESISTANCE_WEAK"))
                {
                    _textAttributeResistancesStrong[i].fontMaterial = _text_Red;
                    _barAttributeResistancesStrong[i].color = UiUtils.GetImageColor(UiUtils.ColorType.RED);
                    _iconAttributeResistancesStrong[i].color = UiUtils.GetImageColor(UiUtils.ColorType.RED);
                }
                else if (listResistances[i] > Const.GetInt("ATTRIBUTE_RESISTANCE_STRONG"))
                {
                    _textAttributeResistancesStrong[i].fontMaterial = _text_Blue;
                    _barAttributeResistancesStrong[i].color = UiUtils.GetImageColor(UiUtils.ColorType.BLUE);
                    _iconAttributeResistancesStrong[i].color = UiUtils.GetImageColor(UiUtils.ColorType.BLUE);
                }
                else
                {
                    _textAttributeResistancesStrong[i].fontMaterial = _text_Normal;
                    _barAttributeResistancesStrong[i].color = UiUtils.GetImageColor(UiUtils.ColorType.NORMAL);
                    _iconAttributeResistancesStrong[i].color = UiUtils.GetImageColor(UiUtils.ColorType.NORMAL);
                }

                // The Strong parent is always shown and the Weak parent always hidden for each of
                // the five rows.
                _attributeResistancesStrong[i].SetActive(true);
                _attributeResistancesWeak[i].SetActive(false);

                // For example 25 with a maximum of 50 fills 0.5; a negative value clamps to an
                // empty bar while the text still shows the negative percentage.
                _barAttributeResistancesStrong[i].fillAmount = Mathf.Clamp(listResistances[i] / (float)maxParam, 0, 1f);
                _textAttributeResistancesStrong[i].text = string.Format("{0}%", listResistances[i]);
            }
        }

        /// <summary>
        /// 装備を変更した際のパラメーターを更新する
        /// </summary>
        /// <param name="itemEntity">切り替える装備品。</param>
        /// <param name="index">切り替える装備品のインデックス。</param>
        public bool UpdateParameterCengeItem(ItemEntityBase itemEntity, int index)
        {
            // 現在、装備しているアイテムを取得する。
            List<ItemVehicleWeaponEntity> weaponList = _vehicleEntity.GetAllWeapons(true, true);
            // The casts need GetAllEngines(true, true) and GetAllTraitChip(true) to return List
            // instances; any other IReadOnlyList type throws InvalidCastException here.
            List<ItemVehicleEngineEntity> engineList = (List<ItemVehicleEngineEntity>)_vehicleEntity.GetAllEngines(true, true);
            List<ItemVehicleTraitChipEntity> chipList = (List<ItemVehicleTraitChipEntity>)_vehicleEntity.GetAllTraitChip(true);

            // Matched on the runtime type; an item of any other type changes nothing, so the
            // comparison then shows no difference.
            switch (itemEntity)
            {
                // A weapon already on this vehicle is cleared from its old slot first, so moving
                // it does not count it twice; for example moving from slot 2 to slot 0 leaves slot
                // 2 null and slot 0 holding it.
                case ItemVehicleWeaponEntity weapon:
                    // この機体に装着されている場合は、外す。
                    if (((VehicleEntity.IVehicleOwnership)weapon).GetOwner() == _vehicleEntity)
                    {
                        for (int i = 0; i < weaponList.Count; i++)
                        {
                            if (weaponList[i] != null && weaponList[i].EntityId == weapon.EntityId)
                            {
                                weaponList[i] = null;
                                break;
                            }
                        }
                    }
                    // 指定位置に装着する。
                    weaponList[index] = weapon;
                    break;
                // Same move-then-place rule as weapons, applied to the engine list.
                case ItemVehicleEngineEntity engine:
                    // この機体に装着されている場合は、外す。
                    if (((VehicleEntity.IVehicleOwnership)engine).GetOwner() == _vehicleEntity)
                    {
                        for (int i = 0; i < engineList.Count; i++)
                        {
                            if (engineList[i] != null && engineList[i].EntityId == engine.EntityId)
                            {
                                engineList[i] = null;
                                break;
                            }
                        }
                    }
                    // 指定位置に装着する。
                    engineList[index] = engine;
                    break;
                case ItemVehicleTraitChipEntity chip:
                    // The target slot is moved back to a 3-socket chip found at or up to two slots
                    // before it, so the whole multi-slot chip is replaced.
                    index = this.Search3Socket(chipList, index);

                    // ダブルエンジンはソケットを２つ使うので
                    // 片方のソケットにつけられている場合でも
                    // もう片方のソケットから消さなければならない
                    if (UiUtils.IsDoubleEngine(chip) == false
                        && UiUtils.IsDoubleEngine(chipList[index]) == true)
                    {
                        // This check reads chipList[index] before the new chip is written there,
                        // so it sees the chip being replaced.
                        engineList[1] = null;
                    }

                    // この機体に装着されている場合は、外す。
                    if (((VehicleEntity.IVehicleOwnership)chip).GetOwner() == _vehicleEntity)
                    {
                        // Only the first matching EntityId is cleared, then placement below
                        // overwrites the target slot.
                        for (int i = 0; i < chipList.Count; i++)
                        {
                            if (chipList[i] != null && chipList[i].EntityId == chip.EntityId)
                            {
                                chipList[i] = null;
                                break;
                            }
                        }
                        // 指定位置に装着する。
                        chipList[index] = chip;
                    }
                    else
                    {
                        // 指定位置に装着する。
                        chipList[index] = chip;

                    }
                    break;
            }

            // 装備設定した後のステータスを獲得
            ComparisonParameter(SetStatus(weaponList, engineList, chipList));

            // Reports overload for the after state just stored by ComparisonParameter.
            return IsOverloadCapacity(true);
        }

        /// <summary>
        /// アイテムを外した際のパラメーターを更新する
        /// </summary>
        /// <param name="type">外す場所。</param>
        /// <param name="index">外すアイテムのインデックス。</param>
        /// <param name="reinforce">強化回数。</param>
        /// <param name="mountOpen">追加マウント数。</param>
        /// <param name="soketOpen">追加スロット数。</param>
        public bool UpdateParameterRemoveItem(ItemType type, int index, int reinforce = 0, int mountOpen = 0, int soketOpen = 0)
        {
            // 現在、装備しているアイテムを取得する。
            List<ItemVehicleWeaponEntity> weaponList = _vehicleEntity.GetAllWeapons(true, true);
            // Unlike the change and reinforce previews, this one only stores its result in
            // _afterVehicle and draws nothing; the mount and socket close paths call
            // ComparisonParameter(_afterVehicle) afterwards.
            List<ItemVehicleEngineEntity> engineList = (List<ItemVehicleEngineEntity>)_vehicleEntity.GetAllEngines(true, true);
            List<ItemVehicleTraitChipEntity> chipList = (List<ItemVehicleTraitChipEntity>)_vehicleEntity.GetAllTraitChip(true);

            switch (type)
            {
                // index must be inside the list returned for this vehicle, or the indexer throws
                // ArgumentOutOfRangeException.
                case StatusVehicleData.ItemType.WEAPON:
                    weaponList[index] = null;
                    break;
                case StatusVehicleData.ItemType.ENGINE:
                    engineList[index] = null;
                    break;
                case StatusVehicleData.ItemType.CHIP:
                    // Same 3-socket adjustment as in UpdateParameterCengeItem, so removing any
                    // covered slot removes the whole chip.
                    index = this.Search3Socket(chipList, index);

                    // ダブルエンジンを消すときは２つ目をなくさないといけない
                    if (UiUtils.IsDoubleEngine(chipList[index]))
                    {
                        // Clears the second engine slot together with a double-engine chip,
                        // matching the change preview.
                        engineList[1] = null;
                    }
                    chipList[index] = null;

                    break;
            }

            // reinforce, mountOpen and soketOpen are forwarded so a close preview also applies its
            // custom weight or defence change on top of the removal.
            _afterVehicle = SetStatus(weaponList, engineList, chipList, reinforce, mountOpen, soketOpen);

            return IsOverloadCapacity(true);
        }

        /// <summary>
        /// 強化カスタムをした場合のパラメーターを更新する
        /// </summary>
        public bool UpdateParameterReinforce(int reinforce)
        {
            // Uses the current equipment unchanged; only the reinforce count differs from the
            // baseline.
            List<ItemVehicleWeaponEntity> weaponList = _vehicleEntity.GetAllWeapons(true, false);
            IReadOnlyList<ItemVehicleEngineEntity> engineList = _vehicleEntity.GetAllEngines(true, false);
            IReadOnlyList<ItemVehicleTraitChipEntity> chipList = _vehicleEntity.GetAllTraitChip(false);

            // For example reinforce 3 adds 3 × REINFORCE+_DEFENCE to defense and 3 ×
            // REINFORCE+_WEIGHT to weight before drawing.
            ComparisonParameter(SetStatus(weaponList, engineList, chipList, reinforce));

            return IsOverloadCapacity(true);
        }

        /// <summary>
        /// マウント開いた時のパラメーターを更新する
        /// </summary>
        public bool UpdateParameterMountOpen(bool open, int index)
        {
            // Compared with open below, so the first branch runs exactly when open is true.
            bool f_enable = true;

            // Signed count for SetStatus: +1 selects the OPEN constant, -1 the CLOSE constant,
            // each applied once.
            int flg = -1;

            if (open)
            {
                flg = 1;
            }

            if (open == f_enable)
            {
                List<ItemVehicleWeaponEntity> weaponList = _vehicleEntity.GetAllWeapons(true, false);
                IReadOnlyList<ItemVehicleEngineEntity> engineList = _vehicleEntity.GetAllEngines(true, false);
                IReadOnlyList<ItemVehicleTraitChipEntity> chipList = _vehicleEntity.GetAllTraitChip(false);

                // mountOpen = 1 adds MOUNT_CUSTOM_WEIGHT_OPEN once to weight; equipment is
                // unchanged.
                ComparisonParameter(SetStatus(weaponList, engineList, chipList, 0, flg));
            }
            else
            {
                // Closing a mount is previewed as removing the weapon at that index, together with
                // the weight change for closing the mount. The result is stored in
                // _afterVehicle and then drawn as a comparison.
                UpdateParameterRemoveItem(ItemType.WEAPON, index, 0, flg);
                ComparisonParameter(_afterVehicle);
            }

            // Either branch leaves _afterVehicle set, so this reads the preview just drawn.
            return IsOverloadCapacity(true);
        }

        /// <summary>
        /// ソケットをあけた時のパラメーターを更新する
        /// </summary>
        public bool UpdateParameterSocketOpen(bool open, int index)
        {
            bool f_enable = true;

            // Same +1 or -1 signed count as the mount preview, passed as soketOpen.
            int flg = -1;
            if (open)
            {
                flg = 1;
            }

            if (open == f_enable)
            {
                List<ItemVehicleWeaponEntity> weaponList = _vehicleEntity.GetAllWeapons(true, false);
                IReadOnlyList<ItemVehicleEngineEntity> engineList = _vehicleEntity.GetAllEngines(true, false);
                IReadOnlyList<ItemVehicleTraitChipEntity> chipList = _vehicleEntity.GetAllTraitChip(false);

                // soketOpen = 1 adds SOCKET_CUSTOM_DEFENCE_OPEN once to defense.
                ComparisonParameter(SetStatus(weaponList, engineList, chipList, 0, 0, flg));
            }
            else
            {
                // Closing removes the chip at index, moved back by Search3Socket if needed, and
                // adds SOCKET_CUSTOM_DEFENCE_CLOSE once.
                UpdateParameterRemoveItem(ItemType.CHIP, index, 0, 0, flg);
                ComparisonParameter(_afterVehicle);
            }
            return IsOverloadCapacity(true);
        }

        /// <summary>
        /// 装備を表示を隠す
        /// </summary>
        /// <param name="element">装備値。</param>
        public void HideEquipment(StatusElement element = StatusElement.ALL)
        {
            // Hides delta labels and, for ATK, DEF and WEIGHT, the Blue and Red overlays; Normal
            // bars and main values are never touched here.
            switch (element)
            {
                case StatusElement.SP:
                    _textSPByEquipment.gameObject.SetActive(false);
                    _textSPByEquipmentText.gameObject.SetActive(false);
                    break;
                case StatusElement.ATK:
                    _textATKByEquipment.gameObject.SetActive(false);
                    _textATKByEquipmentText.gameObject.SetActive(false);
                    _textATKBySkill.gameObject.SetActive(false);
                    _textATKBySkillText.gameObject.SetActive(false);

                    _gaugebar_barATK_Blue.gameObject.SetActive(false);
                    _gaugebar_barATK_Red.gameObject.SetActive(false);
                    break;
                case StatusElement.DEF:
                    _textDEFByEquipment.gameObject.SetActive(false);
                    _textDEFByEquipmentText.gameObject.SetActive(false);
                    _textDEFBySkill.gameObject.SetActive(false);
                    _textDEFBySkillText.gameObject.SetActive(false);

                    _gaugebar_barDEF_Blue.gameObject.SetActive(false);
                    _gaugebar_barDEF_Red.gameObject.SetActive(false);
                    break;
                case StatusElement.WEIGHT:
                    _textWEIGHTByEquipment.gameObject.SetActive(false);
                    _textWEIGHTByEquipmentText.gameObject.SetActive(false);
                    _textWEIGHTBySkill.gameObject.SetActive(false);
                    _textWEIGHTBySkillText.gameObject.SetActive(false);

                    _gaugebar_barWEIGHT_Blue.gameObject.SetActive(false);
                    _gaugebar_barWEIGHT_Red.gameObject.SetActive(false);
                    break;
                case StatusElement.LoadingCapacity:
                    _textLoadingCapacityByEquipment.gameObject.SetActive(false);
                    _textLoadingCapacityByEquipmentText.gameObject.SetActive(false);

                    _textLoadingCapacityBySkill.gameObject.SetActive(false);
                    _textLoadingCapacityBySkillText.gameObject.SetActive(false);
                    break;
                // ALL recurses once per element, so adding an element to StatusElement needs a
                // case here and in ShowEquipment.
                case StatusElement.ALL:
                    HideEquipment(StatusElement.SP);
                    HideEquipment(StatusElement.ATK);
                    HideEquipment(StatusElement.DEF);
                    HideEquipment(StatusElement.WEIGHT);
                    HideEquipment(StatusElement.LoadingCapacity);
                    break;
            }
        }

        /// <summary>
        /// 装備を表示する
        /// </summary>
        /// <param name="element">装備値。</param>
        public void ShowEquipment(StatusElement element = StatusElement.ALL)
        {
            // Shows labels only; the Blue and Red bars are switched on separately by
            // ComparisonParameter.
            switch (element)
            {
                case StatusElement.SP:
                    _textSPByEquipment.gameObject.SetActive(true);
                    _textSPByEquipmentText.gameObject.SetActive(true);
                    break;
                case StatusElement.ATK:
                    _textATKByEquipment.gameObject.SetActive(true);
                    _textATKByEquipmentText.gameObject.SetActive(true);

                    _textATKBySkill.gameObject.SetActive(true);
                    _textATKBySkillText.gameObject.SetActive(true);
                    break;
                case StatusElement.DEF:
                    _textDEFByEquipment.gameObject.SetActive(true);
                    _textDEFByEquipmentText.gameObject.SetActive(true);

                    _textDEFBySkill.gameObject.SetActive(true);
                    _textDEFBySkillText.gameObject.SetActive(true);
                    break;
                case StatusElement.WEIGHT:
                    _textWEIGHTByEquipment.gameObject.SetActive(true);
                    _textWEIGHTByEquipmentText.gameObject.SetActive(true);

                    _textWEIGHTBySkill.gameObject.SetActive(true);
                    _textWEIGHTBySkillText.gameObject.SetActive(true);
                    break;
                case StatusElement.LoadingCapacity:
                    _textLoadingCapacityByEquipment.gameObject.SetActive(true);
                    _textLoadingCapacityByEquipmentText.gameObject.SetActive(true);

                    _textLoadingCapacityBySkill.gameObject.SetActive(true);
                    _textLoadingCapacityBySkillText.gameObject.SetActive(true);
                    break;
                case StatusElement.ALL:
                    ShowEquipment(StatusElement.SP);
                    ShowEquipment(StatusElement.ATK);
                    ShowEquipment(StatusElement.DEF);
                    ShowEquipment(StatusElement.WEIGHT);
                    ShowEquipment(StatusElement.LoadingCapacity);
                    break;
            }
        }

        /// <summary>
        /// Computes a status from the given lists and _vehicleEntity without writing any UI or
        /// field; reinforce, mountOpen and soketOpen are signed counts where positive uses the OPEN
        /// or + constants times the count and zero or negative uses the CLOSE or - constants times
        /// the absolute value, so zero adds nothing.
        /// </summary>
        private VehicleStatusParam SetStatus(List<ItemVehicleWeaponEntity> weapons, IReadOnlyList<ItemVehicleEngineEntity> engines, IReadOnlyList<ItemVehicleTraitChipEntity> chips, int reinforce = 0, int mountOpen = 0, int soketOpen = 0)
        {
            VehicleStatusParam vehicle = new VehicleStatusParam();

            // 機体の基本ステータスを設定
            vehicle.attack = Library.Utils.GetTotalAttack(_vehicleEntity, weapons, engines, chips);
            // Attack and secretAim are computed by Library.Utils from the same lists, so edited
            // preview lists change ATK as well.
            vehicle.secretAim = Library.Utils.GetSecretAim(_vehicleEntity, weapons, engines, chips);
            // Starts from the entity's Defence; custom and equipment defence are added below.
            vehicle.defense = _vehicleEntity.Defence;
            // 機体重量はスペック値で固定
            vehicle.weight = _vehicleEntity.ChassisWeight;
            // 積載量は装備から算出する
            vehicle.engineLoadCapability = 0f;

            // For example reinforce 2 adds 2 × REINFORCE+_DEFENCE and 2 × REINFORCE+_WEIGHT, while
            // reinforce -2 adds 2 × REINFORCE-_DEFENCE and 2 × REINFORCE-_WEIGHT.
            if (reinforce > 0)
            {
                vehicle.defense = vehicle.defense + (reinforce * Const.GetInt("REINFORCE+_DEFENCE"));
                vehicle.weight = vehicle.weight + (reinforce * Const.Get("REINFORCE+_WEIGHT"));
            }
            else
            {
                vehicle.defense = vehicle.defense + (Mathf.Abs(reinforce) * Const.GetInt("REINFORCE-_DEFENCE"));
                vehicle.weight = vehicle.weight + (Mathf.Abs(reinforce) * Const.Get("REINFORCE-_WEIGHT"));
            }

            // For example mountOpen -1 adds MOUNT_CUSTOM_WEIGHT_CLOSE once.
            if (mountOpen > 0)
            {
                vehicle.weight = vehicle.weight + (mountOpen * Const.Get("MOUNT_CUSTOM_WEIGHT_OPEN"));
            }
            else
            {
                vehicle.weight = vehicle.weight + (Mathf.Abs(mountOpen) * Const.Get("MOUNT_CUSTOM_WEIGHT_CLOSE"));
            }

            if (soketOpen > 0)
            {
                vehicle.defense = vehicle.defense + (soketOpen * Const.GetInt("SOCKET_CUSTOM_DEFENCE_OPEN"));
            }
            else
            {
                vehicle.defense = vehicle.defense + (Mathf.Abs(soketOpen) * Const.GetInt("SOCKET_CUSTOM_DEFENCE_CLOSE"));
            }

            // Null entries are empty slots and are skipped in every sum.
            foreach (var w in weapons)
            {
                if (w != null) { vehicle.defense = vehicle.defense + w.Defence; }
            }
            foreach (var e in engines)
            {
                if (e != null) { vehicle.defense = vehicle.defense + e.Defence; }
            }

            foreach (var w in weapons)
            {
                if (w != null)
                {
                    vehicle.weight = vehicle.weight + w.Weight;
                    // A weapon with this item id adds a fixed amount to load capability, before
                    // the chip multiplier below is applied to the total.
                    if (w.ItemId == "VWID_S_EXOSUIT_HULK")
                    {
                        vehicle.engineLoadCapability = vehicle.engineLoadCapability + Const.Get("EXOSUIT_HULK_ENHANCEMENT");
                    }
                }
            }

            // Engines add both their own weight and the base load capability.
            foreach (var e in engines)
            {
                if (e != null)
                {
                    vehicle.weight = vehicle.weight + e.Weight;
                    vehicle.engineLoadCapability = vehicle.engineLoadCapability + e.LoadCapability;
                }
            }

            // ENGINE_HOJYO chips multiply capacity by their first param; with none, the factor
            // stays 1. For example base 10 with chips of 1.2 and 1.5 gives 10 × 1.8 = 18.
            var baseAddEngineChips = chips.Where(traitChip => traitChip != null && traitChip.MasterData.ProcessType == ProcessType.ENGINE_HOJYO);
            if (baseAddEngineChips != null)
            {
                float enginePar = 1;

                foreach (var t in baseAddEngineChips)
                {
                    enginePar = enginePar * t.MasterData.Params[0];
                }

                vehicle.engineLoadCapability = vehicle.engineLoadCapability * enginePar;
            }

            // バリア系
            vehicle.resistancesFire = 0;
            vehicle.resistancesLightning = 0;
            vehicle.resistancesSonic = 0;
            vehicle.resistancesCold = 0;
            vehicle.resistancesBeam = 0;

            var netu = chips.Where(traitChip => traitChip != null && traitChip.MasterData.ProcessType == ProcessType.NETU_BARRIER);
            var denki = chips.Where(traitChip => traitChip != null && traitChip.MasterData.ProcessType == ProcessType.DENKI_BARRIER);
            var oto = chips.Where(traitChip => traitChip != null && traitChip.MasterData.ProcessType == ProcessType.OTO_BARRIER);
            var reiki = chips.Where(traitChip => traitChip != null && traitChip.MasterData.ProcessType == ProcessType.REIKI_BARRIER);
            var beam = chips.Where(traitChip => traitChip != null && traitChip.MasterData.ProcessType == ProcessType.BEAM_BARRIER);


            // Each barrier type sums the rounded-up first param of its chips; for example params
            // 2.1 and 3.0 give 3 + 3 = 6.
            foreach (var t in netu) { vehicle.resistancesFire = vehicle.resistancesFire + Mathf.CeilToInt(t.MasterData.Params[0]); }
            foreach (var t in denki) { vehicle.resistancesLightning = vehicle.resistancesLightning + Mathf.CeilToInt(t.MasterData.Params[0]); }
            foreach (var t in oto) { vehicle.resistancesSonic = vehicle.resistancesSonic + Mathf.CeilToInt(t.MasterData.Params[0]); }
            foreach (var t in reiki) { vehicle.resistancesCold = vehicle.resistancesCold + Mathf.CeilToInt(t.MasterData.Params[0]); }
            foreach (var t in beam) { vehicle.resistancesBeam = vehicle.resistancesBeam + Mathf.CeilToInt(t.MasterData.Params[0]); }

            return vehicle;
        }

        /// <summary>
        /// 装備適用前後のパラメーターを比較して表示を行う
        /// </summary>
        /// <param name="afterVehicle">装備適用後の機体の情報。</param>
        public void ComparisonParameter(VehicleStatusParam afterVehicle)
        {
            // Stored first so IsOverloadCapacity(true) and later calls see the preview being
            // drawn.
            _afterVehicle = afterVehicle;

            // GetSpBonus is (capacity − weight) × 100 truncated toward zero; for example 10.5 −
            // 8.25 gives 225, and an overloaded state gives a negative bonus.
            int spBonusBefore = GetSpBonus(_beforeVehicle);
            int spBonusAfter = GetSpBonus(_afterVehicle);

            // MAX
            int atkBefore = _beforeVehicle.attack + _beforeVehicle.secretAim;
            // ATK is compared as attack plus secretAim on both sides, matching the main ATK text.
            int atkAfter = _afterVehicle.attack + _afterVehicle.secretAim;

            int maxParam = Const.GetInt("PARAMETER_MAX_1");
            float gaugebarATKBefore = atkBefore / (float)maxParam;
            float gaugebarATKAfter = atkAfter / (float)maxParam;
            float gaugebarDEFBefore = _beforeVehicle.defense / (float)maxParam;
            float gaugebarDEFAfter = _afterVehicle.defense / (float)maxParam;
            // Weight gauges compare ratios, not raw weights, so they can move differently from the
            // weight label.
            float gaugebarWEIGHTBefore = _beforeVehicle.weight / _beforeVehicle.engineLoadCapability;
            float gaugebarWEIGHTAfter = _afterVehicle.weight / _afterVehicle.engineLoadCapability;

            // Only ATK shows a skill figure; the other skill labels are fixed at +0.
            _textATKBySkill.text = string.Format("+{0}", _afterVehicle.secretAim);
            _textDEFBySkill.text = string.Format("+{0}", 0);
            _textWEIGHTBySkill.text = string.Format("+{0:F}", 0);
            _textLoadingCapacityBySkill.text = string.Format("+{0:F}", 0);

            // SP
            if (spBonusAfter > spBonusBefore)
            {
                // For example a bonus going from 300 to 500 shows +200 in blue.
                var tmp = spBonusAfter - spBonusBefore;
                _textSPByEquipment.text = string.Format("+{0}", tmp);
                _textSPByEquipment.fontMaterial = _text_Blue;
                _textSPByEquipmentText.fontMaterial = _text_Blue;
                ShowEquipment(StatusElement.SP);
            }
            else if (spBonusAfter < spBonusBefore)
            {
                // For example 500 falling to 420 shows -80 in red.
                var tmp = spBonusBefore - spBonusAfter;
                _textSPByEquipment.text = string.Format("-{0}", tmp);
                _textSPByEquipment.fontMaterial = _text_Red;
                _textSPByEquipmentText.fontMaterial = _text_Red;
                ShowEquipment(StatusElement.SP);
            }
            else
            {
                HideEquipment(StatusElement.SP);
            }

            if (atkAfter > atkBefore)
            {
                int tmp = atkAfter - atkBefore;
                _textATKByEquipment.text = string.Format("+{0}", tmp);
                // On a gain Normal stays at the old value and Blue extends to the new one; for
                // example 200 to 260 with a maximum of 400 gives Normal 0.5 and Blue 0.65.
                _gaugebar_barATK_Normal.fillAmount = Mathf.Clamp(gaugebarATKBefore, 0, 1f);
                _gaugebar_barATK_Blue.fillAmount = Mathf.Clamp(gaugebarATKAfter, 0, 1f);
                _textATKByEquipment.fontMaterial = _text_Blue;
                _textATKByEquipmentText.fontMaterial = _text_Blue;
                ShowEquipment(StatusElement.ATK);
                _gaugebar_barATK_Blue.gameObject.SetActive(true);
                _gaugebar_barATK_Red.gameObject.SetActive(false);
            }
            else if (atkAfter < atkBefore)
            {
                int tmp = atkBefore - atkAfter;
                _textATKByEquipment.text = string.Format("-{0}", tmp);
                // On a loss Normal shrinks to the new value and Red keeps the old length; for
                // example 200 to 150 with a maximum of 400 gives Normal 0.375 and Red 0.5.
                _gaugebar_barATK_Normal.fillAmount = Mathf.Clamp(gaugebarATKAfter, 0, 1f);
                _gaugebar_barATK_Red.fillAmount = Mathf.Clamp(gaugebarATKBefore, 0, 1f);
                _textATKByEquipment.fontMaterial = _text_Red;
                _textATKByEquipmentText.fontMaterial = _text_Red;
                ShowEquipment(StatusElement.ATK);
                _gaugebar_barATK_Blue.gameObject.SetActive(false);
                _gaugebar_barATK_Red.gameObject.SetActive(true);
            }
            else
            {
                // No change hides the labels and both overlays and draws Normal at the shared
                // value.
                HideEquipment(StatusElement.ATK);
                _gaugebar_barATK_Normal.fillAmount = Mathf.Clamp(gaugebarATKAfter, 0, 1f);
            }

            // DEF uses the same Normal, Blue and Red layering as ATK.
            if (_afterVehicle.defense > _beforeVehicle.defense)
            {
                _textDEFByEquipment.text = string.Format("+{0}", (_afterVehicle.defense - _beforeVehicle.defense));
                _gaugebar_barDEF_Normal.fillAmount = Mathf.Clamp(gaugebarDEFBefore, 0, 1f);
                _gaugebar_barDEF_Blue.fillAmount = Mathf.Clamp(gaugebarDEFAfter, 0, 1f);
                _textDEFByEquipment.fontMaterial = _text_Blue;
                _textDEFByEquipmentText.fontMaterial = _text_Blue;
                ShowEquipment(StatusElement.DEF);
                _gaugebar_barDEF_Blue.gameObject.SetActive(true);
                _gaugebar_barDEF_Red.gameObject.SetActive(false);
            }
            else if (_afterVehicle.defense < _beforeVehicle.defense)
            {
                _textDEFByEquipment.text = string.Format("-{0}", (_beforeVehicle.defense - _afterVehicle.defense));
                _gaugebar_barDEF_Normal.fillAmount = Mathf.Clamp(gaugebarDEFAfter, 0, 1f);
                _gaugebar_barDEF_Red.fillAmount = Mathf.Clamp(gaugebarDEFBefore, 0, 1f);
                _textDEFByEquipment.fontMaterial = _text_Red;
                _textDEFByEquipmentText.fontMaterial = _text_Red;
                ShowEquipment(StatusElement.DEF);
                _gaugebar_barDEF_Blue.gameObject.SetActive(false);
                _gaugebar_barDEF_Red.gameObject.SetActive(true);
            }
            else
            {
                HideEquipment(StatusElement.DEF);
                _gaugebar_barDEF_Normal.fillAmount = Mathf.Clamp(gaugebarDEFAfter, 0, 1f);
            }
            // Colours are reversed for weight: an increase is red and a decrease is blue.
            if (_afterVehicle.weight > _beforeVehicle.weight)
            {
                _textWEIGHTByEquipment.text = string.Format("+{0:F}", (_afterVehicle.weight - _beforeVehicle.weight));
                _textWEIGHTByEquipment.fontMaterial = _text_Red;
                _textWEIGHTByEquipmentText.fontMaterial = _text_Red;
                ShowEquipment(StatusElement.WEIGHT);
            }
            else if (_afterVehicle.weight < _beforeVehicle.weight)
            {
                _textWEIGHTByEquipment.text = string.Format("-{0:F}", (_beforeVehicle.weight - _afterVehicle.weight));
                _textWEIGHTByEquipment.fontMaterial = _text_Blue;
                _textWEIGHTByEquipmentText.fontMaterial = _text_Blue;
                ShowEquipment(StatusElement.WEIGHT);
            }
            else
            {
                HideEquipment(StatusElement.WEIGHT);
            }

            // 積載量オーバー時は赤ゲージで表示
            if (_afterVehicle.weight > _afterVehicle.engineLoadCapability)
            {
                _gaugebar_barWEIGHT_Red.fillAmount = 1;
                _gaugebar_barWEIGHT_Blue.gameObject.SetActive(false);
                _gaugebar_barWEIGHT_Red.gameObject.SetActive(true);
                _gaugebar_barWEIGHT_Normal.gameObject.SetActive(false);
            }
            else if (gaugebarWEIGHTBefore > gaugebarWEIGHTAfter)
            {
                _gaugebar_barWEIGHT_Normal.fillAmount = Mathf.Clamp(gaugebarWEIGHTAfter, 0, 1f);
                _gaugebar_barWEIGHT_Blue.fillAmount = Mathf.Clamp(gaugebarWEIGHTBefore, 0, 1f);
                _gaugebar_barWEIGHT_Blue.gameObject.SetActive(true);
                _gaugebar_barWEIGHT_Red.gameObject.SetActive(false);
                _gaugebar_barWEIGHT_Normal.gameObject.SetActive(true);
            }
            else if (gaugebarWEIGHTBefore < gaugebarWEIGHTAfter)
            {
                _gaugebar_barWEIGHT_Normal.fillAmount = Mathf.Clamp(gaugebarWEIGHTBefore, 0, 1f);
                _gaugebar_barWEIGHT_Blue.fillAmount = Mathf.Clamp(gaugebarWEIGHTAfter, 0, 1f);
                _gaugebar_barWEIGHT_Blue.gameObject.SetActive(true);
                _gaugebar_barWEIGHT_Red.gameObject.SetActive(false);
                _gaugebar_barWEIGHT_Normal.gameObject.SetActive(true);
            }
            else
            {
                // 数値に差がでないとき
                _gaugebar_barWEIGHT_Normal.fillAmount = Mathf.Clamp(gaugebarWEIGHTAfter, 0, 1f);
                _gaugebar_barWEIGHT_Normal.gameObject.SetActive(true);
            }

            // More load capacity is blue and less is red, the reverse of weight.
            if (_afterVehicle.engineLoadCapability > _beforeVehicle.engineLoadCapability)
            {
                _textLoadingCapacityByEquipment.text = string.Format("+{0:F}", (_afterVehicle.engineLoadCapability - _beforeVehicle.engineLoadCapability));
                _textLoadingCapacityByEquipment.fontMaterial = _text_Blue;
                _textLoadingCapacityByEquipmentText.fontMaterial = _text_Blue;
                ShowEquipment(StatusElement.LoadingCapacity);
            }
            else if (_afterVehicle.engineLoadCapability < _beforeVehicle.engineLoadCapability)
            {
                _textLoadingCapacityByEquipment.text = string.Format("-{0:F}", (_beforeVehicle.engineLoadCapability - _afterVehicle.engineLoadCapability));
                _textLoadingCapacityByEquipment.fontMaterial = _text_Red;
                _textLoadingCapacityByEquipmentText.fontMaterial = _text_Red;
                ShowEquipment(StatusElement.LoadingCapacity);
            }
            else
            {
                HideEquipment(StatusElement.LoadingCapacity);
            }

            // Redraws the resistance rows from the after state, so barrier chip changes show at
            // once.
            UpdateResistances(_afterVehicle);
        }

        /// <summary>
        /// SP回復値の算出
        /// </summary>
        /// <param name="vehicle">機体の状態。</param>
        /// <returns>SP回復値。</returns>
        private int GetSpBonus(VehicleStatusParam vehicle)
        {
            // （積載量-機体重量）× 値 ＝SP回復値
            return (int)((vehicle.engineLoadCapability - vehicle.weight) * 100f);
        }

        /// <summary>
        /// 積載量オーバーか否か。
        /// </summary>
        /// <param name="isAfter">装備変更によるチェックであるか否か。</param>
        /// <returns>イエス(true)、ノー(false)。</returns>
        public bool IsOverloadCapacity(bool isAfter)
        {
            // false checks the baseline; true reads _afterVehicle, which is null until a preview
            // or ComparisonParameter has run, so a preview must come first.
            if (!isAfter) return _beforeVehicle.weight > _beforeVehicle.engineLoadCapability;
            return _afterVehicle.weight > _afterVehicle.engineLoadCapability;
        }

        /// <summary>
        /// 表示する機体を更新する。
        /// </summary>
        /// <param name="vehicleEntity">機体。</param>
        public void SetVehicle(VehicleEntity vehicleEntity)
        {
            // Sets the entity and baseline without touching any UI or starting a model load.
            _vehicleEntity = vehicleEntity ?? throw new ArgumentNullException("VehicleEntity must not null.");

            // These flags differ from UpdateParameter's, so the baseline built here can differ
            // from the one UpdateParameter would build.
            List<ItemVehicleWeaponEntity> weaponList = _vehicleEntity.GetAllWeapons(false, false);
            IReadOnlyList<ItemVehicleEngineEntity> engineList = _vehicleEntity.GetAllEngines(false, false);
            IReadOnlyList<ItemVehicleTraitChipEntity> chipList = _vehicleEntity.GetAllTraitChip(true);
            _beforeVehicle = SetStatus(weaponList, engineList, chipList);
        }

        /// <summary>
        /// モデルの消去
        /// </summary>
        public void ClearRender3D()
        {
            // Clears only the renderer's model; this panel's texts and bars stay as they are.
            _menuRenderVehicle.ClearRender3D();
        }

        private void OnDisable()
        {
            // Hiding the panel always clears the rendered model, so the next SetUpParameter has to
            // load it again.
            _menuRenderVehicle.ClearRender3D();
        }

        /// <summary>
        /// ダブルエンジンのための３ソケット検索
        /// </summary>
        /// <param name="chips">全装備品。</param>
        /// <param name="index">選択装備品。</param>
        /// <returns>３ソケットすべてが有効だった時のインデックス。</returns>
        int Search3Socket(List<ItemVehicleTraitChipEntity> chips, int index)
        {
            // Returned unchanged when no 3-socket chip is found in the scanned slots.
            int indexB = index;

            // 相手の装備品インデックスを選択装備品インデックスから順に辿り
            // 後方へ最大３つ探索
            for (int i = index; i > index - 3; --i)
            {
                // The scan covers index, index − 1 and index − 2 at most, stopping at the list
                // start; for example index 4 with slot 3 empty and a 3-socket chip in slot 2
                // returns 2, and a 3-socket chip in slot 4 itself returns 4.
                if (i < 0)              { break;}           // インデックスが範囲外

                // Empty slots don't end the scan, so a 3-socket chip behind an empty slot is still
                // found.
                if (chips[i] == null)   { continue; }       // 空き領域
                if (UiUtils.Is3Socket(chips[i].ItemId))       // ３ソケットに設定されていた
                {
                    indexB = i;
                    break;
                }
            }
            return indexB;
        }


        /// <summary>
        /// 表示中の機体モデルを再塗装する
        /// </summary>
        public void RepaintVehicleModel()
        {
            // GetModel can return null before a load completes or after ClearRender3D, so the
            // repaint is skipped then.
            GameObject tancho = this._menuRenderVehicle.GetModel();
            if (tancho != null)
            {
                tancho.GetComponent<VehicleBehavior>().Repaint();
            }
        }

        private void SetSelectMount(List<GameObject> listMount, int selectMountId)
        {
            // -1 only clears the current cursor.
            if (selectMountId == -1)
            {
                if (_mountArrowObject != null)
                {
                    Destroy(_mountArrowObject);
                }
            }
            else
            {
                // The old cursor is destroyed before any new one, so even an id with no mount
                // leaves none behind.
                if (_mountArrowObject != null)
                {
                    Destroy(_mountArrowObject);
                }

                // Ids at or beyond the list length, or pointing at a null mount, create no cursor.
                if (listMount.Count > selectMountId && listMount[selectMountId] != null)
                {
                    this._mountArrowObject = Instantiate(_mountCursor, listMount[selectMountId].transform);
                    _mountArrowObject.name = "TEST_OBJECT";
                }
            }
        }

        public void SetSelectCannonMount(int selectMountId)
        {
            // The cannon, machine-gun and SE variants differ only in which mount list the renderer
            // returns.
            var tmp_cannonMount = _menuRenderVehicle.GetCannonMountObject();
            SetSelectMount(tmp_cannonMount, selectMountId);
        }


        public void SetSelectMachineGunMount(int selectMountId)
        {
            var tmp_machinegunMount = _menuRenderVehicle.GetMachineGunMountObject();
            SetSelectMount(tmp_machinegunMount, selectMountId);
        }


        public void SetSelectSeMount(int selectMountId)
        {
            var tmp_seMount = _menuRenderVehicle.GetSeMountObject();
            SetSelectMount(tmp_seMount, selectMountId);
        }

        private void Update()
        {
            // A dead zone of 0.2 ignores small axis noise; the angle grows by axis ×
            // unscaledDeltaTime × 100, so a full tilt turns about 100 degrees per second, even
            // when Time.timeScale is 0.
            float diff = Input.GetAxis("Camera Horizontal");
            if (System.Math.Abs(diff) > 0.2f)
            {
                _autoRotationWait += diff * (Time.unscaledDeltaTime * 100);
            }

            // The accumulated angle keeps updating while no model is loaded and is applied once
            // one appears.
            GameObject vehicleObject = _menuRenderVehicle.GetModel();
            if (vehicleObject != null)
            {
                vehicleObject.transform.localRotation = Quaternion.Euler(
                    vehicleObject.transform.localRotation.x,
                    this._autoRotationWait,
                    vehicleObject.transform.localRotation.y);
            }
        }

        /// <summary>
        /// updateFlag is not used; this path refreshes parameters before the image is shown.
        /// </summary>
        private void LoadModelComplete(bool updateFlag)
        {
            StartCoroutine(this.LoadCompleteCroutine(false));
        }

        private void LoadedModel()
        {
            StartCoroutine(this.LoadCompleteCroutine(true));
        }

        /// <summary>
        /// The one-frame yield lets the renderer finish the frame before the image turns on.
        /// </summary>
        private IEnumerator LoadCompleteCroutine(bool loaded)
        {
            if (!loaded)
            {
                UpdateParameter(false);
            }
            yield return null;
            ImageVehicle.gameObject.SetActive(true);
        }

        public void UpdateVehicleName()
        {
            // Does nothing before an entity has been bound.
            if (_vehicleEntity != null)
            {
                _textCaharaName.text = string.Format("{0}", _vehicleEntity.VehicleName);
            }
        }

        /// <summary>
        /// Item種類
        /// </summary>
        public enum ItemType
        {
            /// <summary>
            /// Selects which list UpdateParameterRemoveItem clears a slot in.
            /// </summary>
            WEAPON = 0,
            ENGINE,
            CHIP
        }

        /// <summary>
        /// ステータスの種類
        /// </summary>
        public enum StatusElement
        {
            SP = 0,
            ATK,
            DEF,
            WEIGHT,
            LoadingCapacity,
            /// <summary>
            /// ALL makes HideEquipment and ShowEquipment recurse over the five other elements.
            /// </summary>
            ALL,
        }


        private IEnumerator LoadModel(bool updateModel)
        {
            // Waits about half a second of unscaled time, so the delay also runs when
            // Time.timeScale is 0.
            float paramUpdateWaitTime = 0f;
            while (paramUpdateWaitTime < 0.5f)
            {
                paramUpdateWaitTime += Time.unscaledDeltaTime;
                yield return null;
            }
            // _vehicleEntity is read after the wait, so the load uses whichever entity is bound at
            // that moment.
            _menuRenderVehicle.LoadModel(_vehicleEntity, Pritavex.Core.Const.UI_RENDER3D_POS_STATUS_VEHICLE, updateModel, this.LoadModelComplete, this.LoadedModel, -1);
            yield return null;
        }
    }
}
