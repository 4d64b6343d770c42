/*
 * Drives the main-menu status panel for one human character. SetUpParameter fills in the name,
 * level, experience gauge and portrait, then calls UpdateParameter, which totals the current
 * equipment through SetStatus, draws the stat bars and resistances, and keeps the totals in
 * _beforeHuman as the baseline. UpdateParameterCengeItem and UpdateParameterRemoveItem build a
 * what-if equipment set and total it with the same SetStatus. UpdateParameterEquipment then
 * compares that preview (_afterHuman) with the baseline, showing blue bars and "+n" for gains and
 * red bars and "-n" for losses. SetUpParameter must run first, because every other public method
 * reads _humanEntity.
 */
using System;
using System.Collections.Generic;
using Pritavex.Item;
using Pritavex.Master;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Pritavex.Character;
using Pritavex.Core;

namespace Pritavex.UI.MainMenu
{
    /// <summary>
    /// All serialized references are assigned in the Unity inspector. Every index-based array below
    /// must have one entry per element slot that UpdateResistances uses.
    /// </summary>
    public class StatusHumanData : MonoBehaviour
    {
        /// <summary>
        /// Chooses which stat's comparison widgets HideEquipment and ShowEquipment switch. ALL
        /// recurses into the five stat cases. EXP and HP have no case in either switch, so passing
        /// them throws ArgumentOutOfRangeException.
        /// </summary>
        public enum StatusElement
        {
            EXP,
            HP,
            ATK,
            DEF,
            SPD,
            Accuracy,
            Dodge,
            ALL,
        }

        /// <summary>
        /// Tells UpdateParameterRemoveItem which slot list to clear. WEAPON indexes the two weapon
        /// slots, PROTECTOR indexes armour slots 0 to 3, and ACCESSORY is shifted by 4 into the two
        /// accessory slots.
        /// </summary>
        public enum ItemType
        {
            WEAPON,
            PROTECTOR,
            ACCESSORY,
        }


        /// <summary>
        /// Holds the portrait sprites; SetUpParameter looks one up by name.
        /// </summary>
        [SerializeField] private UnityEngine.U2D.SpriteAtlas _mainMenuCharaImageBustUpTexturesAtlas;
        [SerializeField] private Image _caharaImage;
        [SerializeField] private TextMeshProUGUI _textCaharaName;

        [SerializeField] private TextMeshProUGUI _textLvCurrent;
        [SerializeField] private TextMeshProUGUI _textLvMax;
        /// <summary>
        /// Fill image for progress through the current level. It is forced to full at or above the
        /// level cap.
        /// </summary>
        [SerializeField] private Image _gaugeBarEXP;
        [SerializeField] private TextMeshProUGUI _textEXPTitle;
        [SerializeField] private TextMeshProUGUI _textEXP;
        [SerializeField] private TextMeshProUGUI _textTotalEXP;

        /// <summary>
        /// Shows current HP over max HP. It has no comparison overlay because equipment previews
        /// never change HP.
        /// </summary>
        [SerializeField] private Image _gaugebar_barHP;
        
        /// <summary>
        /// Each stat has three stacked fills. Normal always holds the smaller of the baseline and
        /// preview values. Blue holds the preview when it is higher, and Red holds the baseline
        /// when the preview is lower. The difference between the two fills is the change.
        /// </summary>
        [SerializeField] private Image _gaugebar_barATK_Normal;
        [SerializeField] private Image _gaugebar_barATK_Blue;
        [SerializeField] private Image _gaugebar_barATK_Red;
        [SerializeField] private Image _gaugebar_barDEF_Normal;
        [SerializeField] private Image _gaugebar_barDEF_Blue;
        [SerializeField] private Image _gaugebar_barDEF_Red;
        [SerializeField] private Image _gaugebar_barSPD_Normal;
        [SerializeField] private Image _gaugebar_barSPD_Blue;
        [SerializeField] private Image _gaugebar_barSPD_Red;
        [SerializeField] private Image _gaugebar_barAccuracy_Normal;
        [SerializeField] private Image _gaugebar_barAccuracy_Blue;
        [SerializeField] private Image _gaugebar_barAccuracy_Red;
        [SerializeField] private Image _gaugebar_barDodge_Normal;
        [SerializeField] private Image _gaugebar_barDodge_Blue;
        [SerializeField] private Image _gaugebar_barDodge_Red;

        /// <summary>
        /// Each "BySkill" label shows the skill bonus and each "ByEquipment" label shows the
        /// preview difference. The matching "...Text" labels get the same font material, so a label
        /// and its value are coloured together.
        /// </summary>
        [SerializeField] private TextMeshProUGUI _textCurrentHP;
        [SerializeField] private TextMeshProUGUI _textMaxHP;
        [SerializeField] private TextMeshProUGUI _textATK;
        [SerializeField] private TextMeshProUGUI _textATKBySkill;
        [SerializeField] private TextMeshProUGUI _textATKBySkillText;
        [SerializeField] private TextMeshProUGUI _textATKByEquipment;
        [SerializeField] private TextMeshProUGUI _textATKByEquipmentText;
        [SerializeField] private TextMeshProUGUI _textDEF;
        [SerializeField] private TextMeshProUGUI _textDEFBySkill;
        [SerializeField] private TextMeshProUGUI _textDEFBySkillText;
        [SerializeField] private TextMeshProUGUI _textDEFByEquipment;
        [SerializeField] private TextMeshProUGUI _textDEFByEquipmentText;
        [SerializeField] private TextMeshProUGUI _textSPD;
        [SerializeField] private TextMeshProUGUI _textSPDBySkill;
        [SerializeField] private TextMeshProUGUI _textSPDBySkillText;
        [SerializeField] private TextMeshProUGUI _textSPDByEquipment;
        [SerializeField] private TextMeshProUGUI _textSPDByEquipmentText;
        [SerializeField] private TextMeshProUGUI _textAccuracy;
        [SerializeField] private TextMeshProUGUI _textAccuracyBySkill;
        [SerializeField] private TextMeshProUGUI _textAccuracyBySkillText;
        [SerializeField] private TextMeshProUGUI _textAccuracyByEquipment;

        [SerializeField] private TextMeshProUGUI _textAccuracyByEquipmentText;
        [SerializeField] private TextMeshProUGUI _textDodge;
        [SerializeField] private TextMeshProUGUI _textDodgeBySkill;
        [SerializeField] private TextMeshProUGUI _textDodgeBySkillText;
        [SerializeField] private TextMeshProUGUI _textDodgeByEquipment;
        [SerializeField] private TextMeshProUGUI _textDodgeByEquipmentText;

        /// <summary>
        /// Index i of each resistance array matches the order fire, lightning, sonic, cold, beam
        /// that UpdateResistances builds. Only the Strong set receives values and colours. The Weak
        /// parents are switched off on every update.
        /// </summary>
        [SerializeField, Header("属性耐性親オブジェ通常")] private GameObject[] _attributeResistancesStrong;
        [SerializeField, Header("属性耐性親オブジェ弱点")] private GameObject[] _attributeResistancesWeak;
        [SerializeField, Header("属性耐性のバー通常")] private Image[] _barAttributeResistancesStrong;
        [SerializeField, Header("属性耐性のバー弱点")] private Image[] _barAttributeResistancesWeak;
        [SerializeField, Header("属性耐性のアイコン通常")] private Image[] _iconAttributeResistancesStrong;
        [SerializeField, Header("属性耐性のアイコン弱点")] private Image[] _iconAttributeResistancesWeak;
        [SerializeField, Header("属性耐性の数値通常")] private TextMeshProUGUI[] _textAttributeResistancesStrong;
        [SerializeField, Header("属性耐性の数値弱点")] private TextMeshProUGUI[] _textAttributeResistancesWeak;
        
        /// <summary>
        /// These font materials are swapped onto TextMeshPro labels to colour them blue for gains
        /// or high resistance, red for losses or low resistance, and plain otherwise.
        /// </summary>
        [Header("Material")]
        [SerializeField] private Material _text_Blue;
        [SerializeField] private Material _text_Red;
        [SerializeField] private Material _text_Normal;


        /// <summary>
        /// Assigned by SetUpParameter and read by every later call. It is null until that first
        /// call.
        /// </summary>
        private HumanEntity _humanEntity;
        /// <summary>
        /// Baseline totals for the equipment the character actually wears, replaced by each
        /// UpdateParameter. The initial empty instance keeps it non-null before the first update.
        /// </summary>
        private HumanStatusParam _beforeHuman = new HumanStatusParam();
        /// <summary>
        /// Totals of the last previewed equipment set. It is null until a preview method runs.
        /// </summary>
        private HumanStatusParam _afterHuman;

        /// <summary>
        /// Unity calls Start once, before the first frame the component is active. This hides the
        /// comparison widgets before any data arrives.
        /// </summary>
        void Start()
        {
            Init();
        }

        /// <summary>
        /// 初期化
        /// </summary>
        private void Init()
        {

            //装備ステータス項目を非表示
            HideEquipment();
        }

        /// <summary>
        /// Fills the header, experience and portrait for humanEntity, then draws the baseline
        /// stats. Call this before any preview method, since those read _humanEntity and compare
        /// against the baseline it stores.
        /// </summary>
        public void SetUpParameter(HumanEntity humanEntity)
        {
            
            // This configured cap caps the total-EXP display. Both maxExp and currentExp also
            // start at it, and they keep that value only on the max-level path, where the
            // remaining-EXP label is hidden.
            int maxEXP = Const.GetInt("EXP_MAX");

            // The null check runs before the first use of the entity, so a null argument throws
            // ArgumentNullException instead of failing partway through filling the labels.
            _humanEntity = humanEntity ?? throw new ArgumentNullException("HumanEntity = null");

            _textCaharaName.text = string.Format("{0}", _humanEntity.PublicName);
            // Plain string.Format with "{0}" is used so the level number is written as text with
            // no extra formatting.
            _textLvCurrent.text = string.Format("{0}", _humanEntity.Level);
            var maxLevel = _humanEntity.LevelMax;
            _textLvMax.text = string.Format("{0}", maxLevel);

            var maxExp = maxEXP;
            var currentExp = maxEXP;

            // At or above LevelMax there is no next-level row to read, so the gauge is pinned full
            // and the remaining-EXP label and its title are hidden.
            if (_humanEntity.Level >= maxLevel)
            {
                _textEXP.gameObject.SetActive(false);
                _textEXPTitle.gameObject.SetActive(false);
                _gaugeBarEXP.fillAmount = 1.0f;
            }
            else
            {
                _textEXP.gameObject.SetActive(true);
                _textEXPTitle.gameObject.SetActive(true);
                // Reads the required-EXP value for the current level and the next level, found by
                // level number as a string key and indexed by the character's level type. Exp is
                // compared against these values as running totals.
                var levelIndex = MasterManager.Instance.Levels.Find(_humanEntity.Level.ToString()).RequiredExp[(int)_humanEntity.MasterData.LevelType];
                var nextLevelIndex = MasterManager.Instance.Levels.Find((_humanEntity.Level + 1).ToString()).RequiredExp[(int)_humanEntity.MasterData.LevelType];

                // Worked example: thresholds of 100 at this level and 250 at the next, with Exp
                // 180, give maxExp 150 and currentExp 70. The label shows the 70 still needed, and
                // the gauge fill is (150 - 70) / 150, about 0.53.
                maxExp = nextLevelIndex - levelIndex;
                currentExp = nextLevelIndex - _humanEntity.Exp;

                // The clamp keeps the fill between 0 and 1 when Exp falls below this level's
                // threshold or passes the next one.
                var fillLevel = Mathf.Clamp((float)(maxExp - currentExp) / maxExp, 0f, 1f);

                _gaugeBarEXP.fillAmount = fillLevel;
            }
            _textEXP.text = string.Format("{0}", currentExp);
            // The lifetime EXP label is capped at the configured maximum, so an Exp above it still
            // prints the cap.
            _textTotalEXP.text = string.Format("{0}", (_humanEntity.Exp > maxEXP) ? maxEXP : _humanEntity.Exp);

            //ステータス項目を表示
            UpdateParameter();

            // キャラ表示
            var charaImageName = UiUtils.GetCharactorSpriteName(MasterManager.Instance.CharaModels.Find(_humanEntity.PcId).ImageStatusTop, false);
            // The sprite name comes from the character model's status image through UiUtils.
            // SetNativeSize resizes the Image to the sprite's own pixel size, so portraits of
            // different dimensions are not stretched.
            _caharaImage.sprite = _mainMenuCharaImageBustUpTexturesAtlas.GetSprite(charaImageName);
            _caharaImage.SetNativeSize();
            _caharaImage.gameObject.SetActive(true);
        }


        /// <summary>
        /// Recomputes the baseline from the equipment actually worn and redraws HP, stats and
        /// resistances. isSubWeapon makes the attack and accuracy totals use weapon slot 1 instead
        /// of slot 0. The method ends by hiding all comparison widgets, so calling it after an
        /// equipment change clears any preview overlays.
        /// </summary>
        public void UpdateParameter(bool isSubWeapon = false)
        {
            // PARAMETER_MAX_2 scales the ATK, DEF and SPD bars, and PARAMETER_MAX_3 scales
            // accuracy and dodge. Resistances use their own maximum in UpdateResistances.
            int maxParameter = Const.GetInt("PARAMETER_MAX_2");
            int maxParameter2 = Const.GetInt("PARAMETER_MAX_3");

            _textCurrentHP.text = string.Format("{0}", _humanEntity.Hp);
            _textMaxHP.text = string.Format("{0}", _humanEntity.HpMax);

            // The positions matter: SetStatus reads index 0 as the main weapon and index 1 as the
            // sub weapon.
            var weapon = new List<ItemHumanWeaponEntity>();
            weapon.Add(_humanEntity.GetWeapon(0)); //メイン
            weapon.Add(_humanEntity.GetWeapon(1)); //サブ

            var protect = new List<ItemHumanProtectorEntity>();
            // This list comes from GetAllProtectors, while the preview methods build a fixed
            // six-slot list. SetStatus sums every non-null entry regardless of position, so the
            // two orderings give the same totals.
            protect.AddRange(_humanEntity.GetAllProtectors());
            // Stored so that later previews have a baseline to compare against.
            _beforeHuman = SetStatus(weapon, protect, isSubWeapon);

            // The displayed ATK includes the secret-arms bonus, matching how
            // UpdateParameterEquipment compares attack values.
            _textATK.text = string.Format("{0}", _beforeHuman.attack + _beforeHuman.secretArmsMain);
            _textDEF.text = string.Format("{0}", _beforeHuman.defense);
            _textSPD.text = string.Format("{0}", _beforeHuman.speed);
            // Only positive values get an explicit plus sign. For example, 5 becomes "+5%", 0
            // becomes "0%", and -3 keeps its own sign as "-3%".
            _textAccuracy.text = string.Format((_beforeHuman.accuracy > 0) ? "+{0}%" : "{0}%", _beforeHuman.accuracy);
            _textDodge.text = string.Format((_beforeHuman.dodge > 0) ? "+{0}%" : "{0}%", _beforeHuman.dodge);

            // The HP fill is the fraction of max HP; for example, 45 of 60 gives 0.75.
            var barHP = _humanEntity.Hp / (float)_humanEntity.HpMax;
            // Example: attack 120 plus a secret-arms bonus of 12, against a maximum of 200, gives
            // a fill of 0.66.
            var barATK = (_beforeHuman.attack + _beforeHuman.secretArmsMain) / (float)maxParameter;
            var barDEF = _beforeHuman.defense / (float)maxParameter;
            var barSPD = _beforeHuman.speed / (float)maxParameter;
            var barAccuracy = _beforeHuman.accuracy / (float)maxParameter2;
            var barDodge = _beforeHuman.dodge / (float)maxParameter2;

            // Image.fillAmount uses the range 0 to 1, so the clamp turns negative totals into an
            // empty bar and totals above the maximum into a full one.
            _gaugebar_barHP.fillAmount = Mathf.Clamp(barHP, 0f, 1f);

            _gaugebar_barATK_Normal.fillAmount = Mathf.Clamp(barATK, 0f, 1f);
            _gaugebar_barDEF_Normal.fillAmount = Mathf.Clamp(barDEF, 0f, 1f);
            _gaugebar_barSPD_Normal.fillAmount = Mathf.Clamp(barSPD, 0f, 1f);
            _gaugebar_barAccuracy_Normal.fillAmount = Mathf.Clamp(barAccuracy, 0f, 1f);
            _gaugebar_barDodge_Normal.fillAmount = Mathf.Clamp(barDodge, 0f, 1f);

            // Resistances here always come from the baseline. A preview draws its own values
            // through UpdateParameterEquipment.
            UpdateResistances(_beforeHuman);
                
            //装備ステータス項目を非表示
            HideEquipment();
        }
        
        /// <summary>
        /// Colours each elemental resistance by configured thresholds: below
        /// ATTRIBUTE_RESISTANCE_WEAK is red, above ATTRIBUTE_RESISTANCE_STRONG is blue, and
        /// anything else, including a value exactly on either threshold, is plain. It then sets the
        /// bar fill and the "n%" text.
        /// </summary>
        private void UpdateResistances(HumanStatusParam param)
        {

            int maxParameter = Const.GetInt("PARAMETER_MAX_RESISTANCE");
            var resistancesFire = param.resistancesFire;
            var resistancesLightning = param.resistancesLightning;
            var resistancesSonic = param.resistancesSonic;
            var resistancesCold = param.resistancesCold;
            var resistancesBeam = param.resistancesBeam;

            // The order of this list fixes which widget index each element uses, so it must stay
            // in step with how the inspector arrays are filled.
            var elemnetValues = new List<int>();
            elemnetValues.Add(resistancesFire);
            elemnetValues.Add(resistancesLightning);
            elemnetValues.Add(resistancesSonic);
            elemnetValues.Add(resistancesCold);
            elemnetValues.Add(resistancesBeam);

            for (int i = 0; i < elemnetValues.Count; i++)
            {

                // The weak test runs first. A value that somehow satisfied both tests would
                // therefore be drawn red.
                if (elemnetValues[i] < Const.GetInt("ATTRIBUTE_RESISTANCE_WEAK"))
                {
                    _textAttributeResistancesStrong[i].fontMaterial = _text_Red;
                    _barAttributeResistancesStrong[i].color = UiUtils.GetImageColor(UiUtils.ColorType.RED);
                    _iconAttributeResistancesStrong[i].color = UiUtils.GetImageColor(UiUtils.ColorType.RED);
                }
                else if (elemnetValues[i] > Const.GetInt("ATTRIBUTE_RESISTANCE_STRONG"))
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
                // The Strong parent is always shown and the Weak one always hidden. A negative
                // resistance therefore still uses the Strong widgets: red colour, a fill clamped
                // to 0, and text showing the negative number such as "-10%".
                _attributeResistancesStrong[i].SetActive(true);
                _attributeResistancesWeak[i].SetActive(false);
                // Example: a resistance of 30 against a maximum of 100 fills 0.3 of the bar.
                _barAttributeResistancesStrong[i].fillAmount = Mathf.Clamp((float)elemnetValues[i] / maxParameter, 0f, 1f);
                _textAttributeResistancesStrong[i].text = string.Format("{0}%", elemnetValues[i]);
            }
        }

        /// <summary>(装備変更) 装備毎のステータス反映
        /// </summary>
        public void UpdateParameterCengeItem(ItemEntityBase itemEntity, int index)
        {
            // Builds the worn equipment as fixed slots: weapons main then sub, and protectors
            // head, body, hand, foot, accessory 0, accessory 1. Protector indices 0 to 3 are
            // armour and 4 to 5 are accessories, and the index offsets below depend on this order.
            var weapon = new List<ItemHumanWeaponEntity>();
            var protect = new List<ItemHumanProtectorEntity>();
            weapon.Add(_humanEntity.GetWeapon(0)); //メイン
            weapon.Add(_humanEntity.GetWeapon(1)); //サブ
            protect.Add(_humanEntity.GetProtectorHead()); //頭 
            protect.Add(_humanEntity.GetProtectorBody()); //体
            protect.Add(_humanEntity.GetProtectorHand()); //手
            protect.Add(_humanEntity.GetProtectorFoot()); //足
            protect.Add(_humanEntity.GetProtectorAccessory(0)); //1アクセサリー
            protect.Add(_humanEntity.GetProtectorAccessory(1)); //2アクセサリー

            // This becomes true only when a weapon is previewed into slot 1, so the preview totals
            // then use the sub weapon, while the baseline keeps whatever UpdateParameter last
            // used.
            var isSubWeapon = false;
            switch (itemEntity)
            {
                case ItemHumanWeaponEntity _:
                    // サブ武器だったら
                    if (index == 1)
                    {
                        isSubWeapon = true;
                    }

                    // If the item is already worn by this character, its current slot is cleared
                    // first, so moving it between slots does not count it twice. For example, a
                    // weapon in slot 0 previewed into index 1 gives [null, item]. The loop stops
                    // at the first EntityId match.
                    if (((ItemHumanWeaponEntity)itemEntity).GetOwner() == _humanEntity)
                    {
                        for (var i = 0; i < weapon.Count; i++)
                        {
                            if (weapon[i] != null)
                            {
                                if (weapon[i].EntityId == ((ItemHumanWeaponEntity)itemEntity).EntityId)
                                {
                                    weapon[i] = null;
                                    break;
                                }
                            }
                        }
                    }
                    // index must be 0 or 1; any other value makes the List indexer throw
                    // ArgumentOutOfRangeException.
                    weapon[index] = ((ItemHumanWeaponEntity)itemEntity);
                    break;
                case ItemHumanProtectorEntity _:
                    if (((ItemHumanProtectorEntity)itemEntity).GetOwner() == _humanEntity)
                    {
                        for (var i = 0; i < protect.Count; i++)
                        {
                            if (protect[i] != null)
                            {
                                if (protect[i].EntityId == ((ItemHumanProtectorEntity)itemEntity).EntityId)
                                {
                                    protect[i] = null;
                                    break;
                                }
                            }
                        }
                    }
                    // For accessories, index counts from the first accessory slot, so 0 or 1
                    // becomes list position 4 or 5. Other protectors use index 0 to 3 directly.
                    if (((ItemHumanProtectorEntity)itemEntity).MasterData.Type == MmItemHumanProtector.ProtectorType.ACCE)
                    {
                        index += 4;
                    }

                    protect[index] = ((ItemHumanProtectorEntity)itemEntity);
                    break;
                // Any other item type returns without touching the display, leaving the previous
                // preview or baseline visible.
                default:
                    return;
            }

            //ステータス項目を表示
            UpdateParameterEquipment(SetStatus(weapon, protect, isSubWeapon));
        }

        /// <summary>(装備変更) 装備毎のステータス反映
        /// </summary>
        public void UpdateParameterRemoveItem(ItemType type, int index)
        {
            // Builds the same fixed slot layout as UpdateParameterCengeItem, so index has the same
            // meaning here.
            var weapon = new List<ItemHumanWeaponEntity>();
            var protect = new List<ItemHumanProtectorEntity>();
            weapon.Add(_humanEntity.GetWeapon(0)); //メイン
            weapon.Add(_humanEntity.GetWeapon(1)); //サブ
            protect.Add(_humanEntity.GetProtectorHead()); //頭 
            protect.Add(_humanEntity.GetProtectorBody()); //体
            protect.Add(_humanEntity.GetProtectorHand()); //手
            protect.Add(_humanEntity.GetProtectorFoot()); //足
            protect.Add(_humanEntity.GetProtectorAccessory(0)); //1アクセサリー
            protect.Add(_humanEntity.GetProtectorAccessory(1)); //2アクセサリー

            // This stays false, so the preview's attack and accuracy always come from the slot 0
            // weapon. Clearing slot 1 therefore leaves those two stats unchanged.
            var isSubWeapon = false;
            switch (type)
            {
                case ItemType.WEAPON:
                    // index 0 clears the main weapon and 1 clears the sub weapon. Any other value
                    // throws from the List indexer.
                    weapon[index] = null;

                    break;
                case ItemType.PROTECTOR:
                    protect[index] = null;

                    break;
                case ItemType.ACCESSORY:
                    // Accessory index 0 or 1 maps to list position 4 or 5, past the four armour
                    // slots.
                    protect[index + 4] = null;
                    break;
            }

            //ステータス項目を表示
            UpdateParameterEquipment(SetStatus(weapon, protect, isSubWeapon));
        }

        /// <summary>
        /// 装備ステータス項目を非表示
        /// </summary>
        public void HideEquipment(StatusElement element = StatusElement.ALL)
        {
            // Hides a stat's skill and equipment labels along with its blue and red overlay bars,
            // leaving only the Normal bar. The ALL default lets Init and UpdateParameter clear
            // every stat with one call.
            switch (element)
            {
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
                case StatusElement.SPD:
                    _textSPDByEquipment.gameObject.SetActive(false);
                    _textSPDByEquipmentText.gameObject.SetActive(false);
                    _textSPDBySkill.gameObject.SetActive(false);
                    _textSPDBySkillText.gameObject.SetActive(false);
                    _gaugebar_barSPD_Blue.gameObject.SetActive(false);
                    _gaugebar_barSPD_Red.gameObject.SetActive(false);
                    break;
                case StatusElement.Accuracy:
                    _textAccuracyByEquipment.gameObject.SetActive(false);
                    _textAccuracyByEquipmentText.gameObject.SetActive(false);
                    _textAccuracyBySkill.gameObject.SetActive(false);
                    _textAccuracyBySkillText.gameObject.SetActive(false);
                    _gaugebar_barAccuracy_Blue.gameObject.SetActive(false);
                    _gaugebar_barAccuracy_Red.gameObject.SetActive(false);
                    break;
                case StatusElement.Dodge:
                    _textDodgeByEquipment.gameObject.SetActive(false);
                    _textDodgeByEquipmentText.gameObject.SetActive(false);
                    _textDodgeBySkill.gameObject.SetActive(false);
                    _textDodgeBySkillText.gameObject.SetActive(false);
                    _gaugebar_barDodge_Blue.gameObject.SetActive(false);
                    _gaugebar_barDodge_Red.gameObject.SetActive(false);
                    break;
                case StatusElement.ALL:
                    HideEquipment(StatusElement.ATK);
                    HideEquipment(StatusElement.DEF);
                    HideEquipment(StatusElement.SPD);
                    HideEquipment(StatusElement.Accuracy);
                    HideEquipment(StatusElement.Dodge);
                    break;
                // EXP and HP reach this branch and throw, since they have no comparison widgets.
                default:
                    throw new ArgumentOutOfRangeException(string.Format("{0}", element));
            }
        }
        
        /// <summary>
        /// 装備ステータス項目を表示
        /// </summary>
        /// <param name="element">StatusElement.ALL のときすべて表示</param>
        public void ShowEquipment(StatusElement element)
        {
            // Turns on only the text labels. The blue and red bars are switched one by one in
            // UpdateParameterEquipment after this call, because only one of them should show.
            switch (element)
            {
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
                case StatusElement.SPD:
                    _textSPDByEquipment.gameObject.SetActive(true);
                    _textSPDByEquipmentText.gameObject.SetActive(true);
                    _textSPDBySkill.gameObject.SetActive(true);
                    _textSPDBySkillText.gameObject.SetActive(true);
                    break;
                case StatusElement.Accuracy:
                    _textAccuracyByEquipment.gameObject.SetActive(true);
                    _textAccuracyByEquipmentText.gameObject.SetActive(true);
                    _textAccuracyBySkill.gameObject.SetActive(true);
                    _textAccuracyBySkillText.gameObject.SetActive(true);
                    break;
                case StatusElement.Dodge:
                    _textDodgeByEquipment.gameObject.SetActive(true);
                    _textDodgeByEquipmentText.gameObject.SetActive(true);
                    _textDodgeBySkill.gameObject.SetActive(true);
                    _textDodgeBySkillText.gameObject.SetActive(true);
                    break;
                case StatusElement.ALL:
                    ShowEquipment(StatusElement.ATK);
                    ShowEquipment(StatusElement.DEF);
                    ShowEquipment(StatusElement.SPD);
                    ShowEquipment(StatusElement.Accuracy);
                    ShowEquipment(StatusElement.Dodge);
                    break;
                default:
                    throw new ArgumentOutOfRangeException(string.Format("{0}", element));
            }
        }

        /// <summary>ステータスの取得
        /// </summary>
        /// <param name="isSubWeapon">サブ武器に変えたか</param>
        private HumanStatusParam SetStatus(List<ItemHumanWeaponEntity> weapons, List<ItemHumanProtectorEntity> protectors, bool isSubWeapon = false)
        {
            // Builds a fresh result on every call, so totals never carry over between previews.
            // The order is base stats, skill bonuses, one weapon, all protectors, then the
            // secret-arms bonus, which is computed last so it scales the full attack.
            var param = new HumanStatusParam();

            //基礎ステータス
            param.attack = _humanEntity.BaseStrength;
            param.defense = _humanEntity.BaseStamina;
            param.speed = _humanEntity.BaseAgility;
            param.accuracy = _humanEntity.BaseAccuracy;
            param.dodge = _humanEntity.BaseDodge;

            //スキル補正値
            param.attack += _humanEntity.StrengthBySkill;
            // Skill bonuses come straight from the entity, so they are the same in the baseline
            // and in every preview.
            param.defense += _humanEntity.StaminaBySkill;
            param.speed += _humanEntity.AgilityBySkill;
            param.accuracy += _humanEntity.AccuracyBySkill;
            param.dodge += _humanEntity.DodgeBySkill;

            //武器のパラメータ セカンド・サードは独自ステータスが無いので割愛
            var weapon = isSubWeapon == false ? weapons[0] : weapons[1];
            // Only one weapon counts, chosen by isSubWeapon, and it adds only attack and accuracy.
            // When isSubWeapon is true, the weapons list must have at least two entries. A null
            // slot just adds nothing.
            if (weapon != null)
            {
                param.attack += weapon.MasterData.Attack;
                param.accuracy += weapon.MasterData.Accuracy;
            }

            //防具のパラメータ
            foreach (var protector in protectors)
            {
                //各パーツのパラメータ
                if (protector != null)
                {
                    // Every non-null protector adds to all five stats. Defence gets both the
                    // protector's Defence and its StaminaGrowth.
                    param.attack += protector.MasterData.StrengthGrowth;        //力
                    param.defense += protector.MasterData.Defence;              //防御・防壁
                    param.defense += protector.MasterData.StaminaGrowth;        //体力
                    param.speed += protector.MasterData.AgilityGrowth;          //敏捷
                    param.accuracy += protector.MasterData.AccuracyGrowth;      //命中
                    param.dodge += protector.MasterData.DodgeRate;              //回避
                }
            }

            //秘密腕(合計攻撃力の何％加算か)
            param.secretArmsMain = 0;
            // The skill parameter is read as a percentage of the summed attack, rounded up. For
            // example, attack 123 with a parameter of 10 gives 12.3, which becomes 13. Without the
            // learned skill the bonus stays 0.
            var secretArmsSkill = _humanEntity.GetLearnedSkill("SECRET_ARMS");
            if (secretArmsSkill != null)
            {
                param.secretArmsMain = Mathf.CeilToInt(param.attack * (float)secretArmsSkill.GetParameter() / 100f);
            }

            // Resistances come only from protectors, not from weapons or skills. Each protector's
            // value is rounded up before summing, so 2.1 and 3.1 add up to 3 + 4 = 7 rather than
            // ceil(5.2) = 6.
            param.resistancesFire = 0;
            param.resistancesLightning = 0;
            param.resistancesSonic = 0;
            param.resistancesCold = 0;
            param.resistancesBeam = 0;
            foreach (var protector in protectors)
            {
                //各属性耐性
                if (protector != null)
                {
                    param.resistancesFire += Mathf.CeilToInt(protector.MasterData.FireResistance);       //火
                    param.resistancesLightning += Mathf.CeilToInt(protector.MasterData.LightningResistance); //雷
                    param.resistancesSonic += Mathf.CeilToInt(protector.MasterData.SonicResistance);      //風
                    param.resistancesCold += Mathf.CeilToInt(protector.MasterData.ColdResistance);       //氷
                    param.resistancesBeam += Mathf.CeilToInt(protector.MasterData.BeamResistance);       //光
                }
            }
            // The caller owns the returned object. UpdateParameter keeps it as the baseline and
            // UpdateParameterEquipment keeps it as the preview.
            return param;
        }

        /// <summary>装備毎のステータス反映
        /// </summary>
        private void UpdateParameterEquipment(HumanStatusParam param)
        {
            // Compares the preview against _beforeHuman stat by stat and picks one of three
            // displays: a gain (blue), a loss (red) or no change (widgets hidden). It then redraws
            // resistances from the preview. It relies on UpdateParameter having set the baseline
            // for the same character.
            _afterHuman = param;
            
            // These must be the same maximums UpdateParameter uses, so the baseline fill drawn
            // there and the fills drawn here line up.
            int maxParameter = Const.GetInt("PARAMETER_MAX_2");
            int maxParameter2 = Const.GetInt("PARAMETER_MAX_3");

            // Both sides include the secret-arms bonus, so a gear change that raises base attack
            // also counts the bonus it brings.
            var befATK = _beforeHuman.attack + _beforeHuman.secretArmsMain; //秘密腕を計算
            var aftATK = _afterHuman.attack + _afterHuman.secretArmsMain;   //秘密腕を計算

            var barATK_Normal = befATK / (float)maxParameter;
            var barATK_After = aftATK / (float)maxParameter;
            var barDEF_Normal = _beforeHuman.defense / (float)maxParameter;
            var barDEF_After = _afterHuman.defense / (float)maxParameter;
            var barSPD_Normal = _beforeHuman.speed / (float)maxParameter;
            var barSPD_After = _afterHuman.speed / (float)maxParameter;
            var barAccuracy_Normal = _beforeHuman.accuracy / (float)maxParameter2;
            var barAccuracy_After = _afterHuman.accuracy / (float)maxParameter2;
            var barDodge_Normal = _beforeHuman.dodge / (float)maxParameter2;
            var barDodge_After = _afterHuman.dodge / (float)maxParameter2;

            //スキル補正値 
            _textATKBySkill.text = string.Format("+{0}", _afterHuman.secretArmsMain);
            // Only the ATK skill label shows a real amount, the preview's secret-arms bonus. The
            // other stats always show "+0" or "+0%".
            _textDEFBySkill.text = string.Format("+{0}", 0);
            _textSPDBySkill.text = string.Format("+{0}", 0);
            _textAccuracyBySkill.text = string.Format("+{0}%", 0);
            _textDodgeBySkill.text = string.Format("+{0}%", 0);

            //ATK
            if (aftATK > befATK)
            {
                // Gain: Normal fills to the baseline and Blue to the larger preview. Example: 100
                // to 130 with a maximum of 200 gives Normal 0.5, Blue 0.65 and the text "+30".
                var parameterATK_Afert = aftATK - befATK;

                _textATKByEquipment.text = string.Format("+{0}", parameterATK_Afert);

                _gaugebar_barATK_Normal.fillAmount = Mathf.Clamp(barATK_Normal, 0f, 1f);
                _gaugebar_barATK_Blue.fillAmount = Mathf.Clamp(barATK_After, 0f, 1f);
                _textATKByEquipment.fontMaterial = _text_Blue;
                _textATKByEquipmentText.fontMaterial = _text_Blue;
                ShowEquipment(StatusElement.ATK);
                _gaugebar_barATK_Blue.gameObject.SetActive(true);
                _gaugebar_barATK_Red.gameObject.SetActive(false);
            }
            else if (aftATK < befATK)
            {
                // Loss: the roles swap. Normal shrinks to the preview and Red fills to the
                // baseline. Example: 100 to 80 with a maximum of 200 gives Normal 0.4, Red 0.5 and
                // the text "-20".
                var parameterATK_Afert = befATK - aftATK;

                _textATKByEquipment.text = string.Format("-{0}", parameterATK_Afert);

                _gaugebar_barATK_Normal.fillAmount = Mathf.Clamp(barATK_After, 0f, 1f);
                _gaugebar_barATK_Red.fillAmount = Mathf.Clamp(barATK_Normal, 0f, 1f);
                _textATKByEquipment.fontMaterial = _text_Red;
                _textATKByEquipmentText.fontMaterial = _text_Red;
                ShowEquipment(StatusElement.ATK);
                _gaugebar_barATK_Blue.gameObject.SetActive(false);
                _gaugebar_barATK_Red.gameObject.SetActive(true);
            }
            else
            {
                // No change: the overlays are hidden and Normal is reset to the baseline, which
                // undoes an earlier loss preview that had shrunk it.
                HideEquipment(StatusElement.ATK);
                _gaugebar_barATK_Normal.fillAmount = Mathf.Clamp(barATK_Normal, 0f, 1f);
            }

            //DEF
            if (_afterHuman.defense > _beforeHuman.defense)
            {
                // DEF follows the same three cases as ATK, without any secret-arms term.
                var parameterDEF_Afert = _afterHuman.defense - _beforeHuman.defense;
                _textDEFByEquipment.text = string.Format("+{0}", parameterDEF_Afert);
                _gaugebar_barDEF_Normal.fillAmount = Mathf.Clamp(barDEF_Normal, 0f, 1f);
                _gaugebar_barDEF_Blue.fillAmount = Mathf.Clamp(barDEF_After, 0f, 1f);
                _textDEFByEquipment.fontMaterial = _text_Blue;
                _textDEFByEquipmentText.fontMaterial = _text_Blue;
                ShowEquipment(StatusElement.DEF);
                _gaugebar_barDEF_Blue.gameObject.SetActive(true);
                _gaugebar_barDEF_Red.gameObject.SetActive(false);
            }
            else if (_afterHuman.defense < _beforeHuman.defense)
            {
                var parameterDEF_Afert = _beforeHuman.defense - _afterHuman.defense;
                _textDEFByEquipment.text = string.Format("-{0}", parameterDEF_Afert);
                _gaugebar_barDEF_Normal.fillAmount = Mathf.Clamp(barDEF_After, 0f, 1f);
                _gaugebar_barDEF_Red.fillAmount = Mathf.Clamp(barDEF_Normal, 0f, 1f);
                _textDEFByEquipment.fontMaterial = _text_Red;
                _textDEFByEquipmentText.fontMaterial = _text_Red;
                ShowEquipment(StatusElement.DEF);
                _gaugebar_barDEF_Blue.gameObject.SetActive(false);
                _gaugebar_barDEF_Red.gameObject.SetActive(true);
            }
            else
            {
                HideEquipment(StatusElement.DEF);
                _gaugebar_barDEF_Normal.fillAmount = Mathf.Clamp(barDEF_Normal, 0f, 1f);
            }

            //SPD
            if (_afterHuman.speed > _beforeHuman.speed)
            {
                // SPD follows the same gain, loss and unchanged pattern on the same maximum as ATK
                // and DEF.
                var parameterSPD_Afert = _afterHuman.speed - _beforeHuman.speed;
                _textSPDByEquipment.text = string.Format("+{0}", parameterSPD_Afert);
                _gaugebar_barSPD_Normal.fillAmount = Mathf.Clamp(barSPD_Normal, 0f, 1f);
                _gaugebar_barSPD_Blue.fillAmount = Mathf.Clamp(barSPD_After, 0f, 1f);
                _textSPDByEquipment.fontMaterial = _text_Blue;
                _textSPDByEquipmentText.fontMaterial = _text_Blue;
                ShowEquipment(StatusElement.SPD);
                _gaugebar_barSPD_Blue.gameObject.SetActive(true);
                _gaugebar_barSPD_Red.gameObject.SetActive(false);
            }
            else if (_afterHuman.speed < _beforeHuman.speed)
            {
                var parameterSPD_Afert = _beforeHuman.speed - _afterHuman.speed;
                _textSPDByEquipment.text = string.Format("-{0}", parameterSPD_Afert);
                _gaugebar_barSPD_Normal.fillAmount = Mathf.Clamp(barSPD_After, 0f, 1f);
                _gaugebar_barSPD_Red.fillAmount = Mathf.Clamp(barSPD_Normal, 0f, 1f);
                _textSPDByEquipment.fontMaterial = _text_Red;
                _textSPDByEquipmentText.fontMaterial = _text_Red;
                ShowEquipment(StatusElement.SPD);
                _gaugebar_barSPD_Blue.gameObject.SetActive(false);
                _gaugebar_barSPD_Red.gameObject.SetActive(true);
            }
            else
            {
                HideEquipment(StatusElement.SPD);
                _gaugebar_barSPD_Normal.fillAmount = Mathf.Clamp(barSPD_Normal, 0f, 1f);
            }

            //Accuracy
            if (_afterHuman.accuracy > _beforeHuman.accuracy)
            {
                // Accuracy uses the PARAMETER_MAX_3 scale and a percent sign in its difference
                // text, such as "+4%" or "-4%".
                var parameterAccuracy_Afert = _afterHuman.accuracy - _beforeHuman.accuracy;
                _textAccuracyByEquipment.text = string.Format("+{0}%", parameterAccuracy_Afert);
                _gaugebar_barAccuracy_Normal.fillAmount = Mathf.Clamp(barAccuracy_Normal, 0f, 1f);
                _gaugebar_barAccuracy_Blue.fillAmount = Mathf.Clamp(barAccuracy_After, 0f, 1f);
                _textAccuracyByEquipment.fontMaterial = _text_Blue;
                _textAccuracyByEquipmentText.fontMaterial = _text_Blue;
                ShowEquipment(StatusElement.Accuracy);
                _gaugebar_barAccuracy_Blue.gameObject.SetActive(true);
                _gaugebar_barAccuracy_Red.gameObject.SetActive(false);
            }
            else if (_afterHuman.accuracy < _beforeHuman.accuracy)
            {
                var parameterAccuracy_Afert = _beforeHuman.accuracy - _afterHuman.accuracy;
                _textAccuracyByEquipment.text = string.Format("-{0}%", parameterAccuracy_Afert);
                _gaugebar_barAccuracy_Normal.fillAmount = Mathf.Clamp(barAccuracy_After, 0f, 1f);
                _gaugebar_barAccuracy_Red.fillAmount = Mathf.Clamp(barAccuracy_Normal, 0f, 1f);
                _textAccuracyByEquipment.fontMaterial = _text_Red;
                _textAccuracyByEquipmentText.fontMaterial = _text_Red;
                ShowEquipment(StatusElement.Accuracy);
                _gaugebar_barAccuracy_Blue.gameObject.SetActive(false);
                _gaugebar_barAccuracy_Red.gameObject.SetActive(true);
            }
            else
            {
                HideEquipment(StatusElement.Accuracy);
                _gaugebar_barAccuracy_Normal.fillAmount = Mathf.Clamp(barAccuracy_Normal, 0f, 1f);
            }

            //Dodge
            if (_afterHuman.dodge > _beforeHuman.dodge)
            {
                // Dodge matches accuracy: PARAMETER_MAX_3 scaling and percent-formatted
                // differences.
                var parameterDodge_Afert = _afterHuman.dodge - _beforeHuman.dodge;
                _textDodgeByEquipment.text = string.Format("+{0}%", parameterDodge_Afert);
                _gaugebar_barDodge_Normal.fillAmount = Mathf.Clamp(barDodge_Normal, 0f, 1f);
                _gaugebar_barDodge_Blue.fillAmount = Mathf.Clamp(barDodge_After, 0f, 1f);
                _textDodgeByEquipment.fontMaterial = _text_Blue;
                _textDodgeByEquipmentText.fontMaterial = _text_Blue;
                ShowEquipment(StatusElement.Dodge);
                _gaugebar_barDodge_Blue.gameObject.SetActive(true);
                _gaugebar_barDodge_Red.gameObject.SetActive(false);
            }
            else if (_afterHuman.dodge < _beforeHuman.dodge)
            {
                var parameterDodge_Afert = _beforeHuman.dodge - _afterHuman.dodge;
                _textDodgeByEquipment.text = string.Format("-{0}%", parameterDodge_Afert);
                _gaugebar_barDodge_Normal.fillAmount = Mathf.Clamp(barDodge_After, 0f, 1f);
                _gaugebar_barDodge_Red.fillAmount = Mathf.Clamp(barDodge_Normal, 0f, 1f);
                _textDodgeByEquipment.fontMaterial = _text_Red;
                _textDodgeByEquipmentText.fontMaterial = _text_Red;
                ShowEquipment(StatusElement.Dodge);
                _gaugebar_barDodge_Blue.gameObject.SetActive(false);
                _gaugebar_barDodge_Red.gameObject.SetActive(true);
            }
            else
            {
                HideEquipment(StatusElement.Dodge);
                _gaugebar_barDodge_Normal.fillAmount = Mathf.Clamp(barDodge_Normal, 0f, 1f);
            }

            // The resistance widgets now show the preview values, coloured only by the weak and
            // strong thresholds with no comparison marks. They return to the baseline only when
            // UpdateParameter runs again.
            UpdateResistances(_afterHuman);

        }
    }
}
