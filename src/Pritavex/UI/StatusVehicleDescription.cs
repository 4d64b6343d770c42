/*
 * Fills a status panel with the details of a vehicle weapon, engine or chip item, and each setup
 * call leaves exactly one of the three sections active. Each public SetUp method sends a null item
 * to a placeholder filler, which writes "？？？" and hides optional widgets. A real item goes to a
 * filler that reads its live values and master data. When a previous item is also passed, numeric
 * texts are recoloured by comparing the new value with the old one. The star animation methods
 * work on their own animators, separately from the text setup.
 */
using System;
using System.Collections.Generic;
using Pritavex.Core;
using Pritavex.Item;
using Pritavex.Master;
using Pritavex.UI.MainMenu;
using TMPro;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;

namespace Pritavex.UI
{
    public class StatusVehicleDescription : MonoBehaviour
    {
        /// <summary>
        /// Colour for a value equal to the compared one. It is also the reset colour written to
        /// every compared text before a new comparison.
        /// </summary>
        [SerializeField]
        [Header("通常文字色")]
        private Color _textColorNormal = new Color(255f, 255f, 255f);
        /// <summary>
        /// Colour for a value that rose compared with the previous item. For weight,
        /// ChangeTextColor swaps it with the negative colour, so a drop in weight gets it instead.
        /// </summary>
        [SerializeField]
        [Header("良い文字色")]
        private Color _textColorPositive = new Color(0f, 0f, 255f);
        /// <summary>
        /// Colour for a value that fell compared with the previous item. It is swapped with the
        /// positive colour for weight.
        /// </summary>
        [SerializeField]
        [Header("悪い文字色")]
        private Color _textColorNegative = new Color(255f, 0f, 0f);
        /// <summary>
        /// Section roots. Each SetUp method activates one of these three and deactivates the other
        /// two, and HideAll deactivates all three.
        /// </summary>
        [SerializeField]
        private GameObject _weapon;
        [SerializeField]
        private GameObject _engine;
        [SerializeField]
        private GameObject _chip;
        [Header("Weapon")]
        [SerializeField]
        private TextMeshProUGUI _textNameWeapon;
        [SerializeField]
        private TextMeshProUGUI _textAttackWeapon;
        [SerializeField]
        private TextMeshProUGUI _textDefenseWeapon;
        [SerializeField]
        private TextMeshProUGUI _textMagazine;
        [SerializeField]
        private TextMeshProUGUI _textWeightWeapon;
        [SerializeField]
        private TextMeshProUGUI _textAttackAttribute;
        [SerializeField]
        private TextMeshProUGUI _textRangeDistance;
        [SerializeField]
        private TextMeshProUGUI _textRangeType;
        [SerializeField]
        private TextMeshProUGUI _textAccuracyWeapon;
        [SerializeField]
        private TextMeshProUGUI _textCriticalWeapon;
        [SerializeField]
        private TextMeshProUGUI _textBreakLvelWeapon;
        [SerializeField]
        private GameObject _rarityRootWeapon;
        /// <summary>
        /// Rarity star images. The first Rarity + 1 entries are shown, so rarity 0 shows one star.
        /// </summary>
        [SerializeField]
        private Image[] _rarityWeapon;
        [SerializeField]
        private GameObject _typeRootWeapon;
        [SerializeField]
        private TextMeshProUGUI _textTypeWeapon;
        [SerializeField]
        private Image _imageTypeWeapon;
        [SerializeField]
        private GameObject _antiaircraftRootObj;
        [SerializeField]
        private GameObject _attributeRoot;
        /// <summary>
        /// Attribute icons by index: 0 fire, 1 lightning, 2 sonic, 3 cold, 4 beam, 5 instant death.
        /// Physical has no icon, and index 5 is used, so the array must hold at least six entries.
        /// </summary>
        [SerializeField]
        private GameObject[] _attributeIcon;
        /// <summary>
        /// The weapon type image is looked up in this atlas by the master data's defocus icon name.
        /// </summary>
        [SerializeField]
        private SpriteAtlas _weponIconAtlas;
        [Header("Engine")]
        [SerializeField]
        private TextMeshProUGUI _textNameEngine;
        [SerializeField]
        private TextMeshProUGUI _textCapacityEngine;
        [SerializeField]
        private TextMeshProUGUI _textDefenseEngine;
        [SerializeField]
        private TextMeshProUGUI _textWeightEngine;
        [SerializeField]
        private TextMeshProUGUI _textBreakLvelEngine;
        [SerializeField]
        private GameObject _rarityRootEngine;
        [SerializeField]
        private Image[] _rarityEngine;
        [Header("Chip")]
        [SerializeField]
        private TextMeshProUGUI _textNameChip;
        [SerializeField]
        private TextMeshProUGUI _textDescriptionChip;
        [Header("Material")]
        [SerializeField]
        private Material _materialTextRed;
        [SerializeField]
        private Material _materialTextOrange;
        [SerializeField]
        private Material _materialTextYellow;
        /// <summary>
        /// Assigned as the font material of both break-level texts on every fill, including the
        /// weapon placeholder fill.
        /// </summary>
        [SerializeField]
        private Material _materialTextNormal;
        /// <summary>
        /// Animators driven by StartAnimationWeaponStar and StartAnimationEngineStar. If one is
        /// null, its trigger is simply not fired.
        /// </summary>
        [SerializeField]
        [Header("リザルト武器星アニメーター")]
        private Animator _animatorWeapon;
        [SerializeField]
        [Header("リザルトエンジン星アニメーター")]
        private Animator _animatorEngine;
        /// <summary>
        /// Fills and shows the weapon section. If beforeItemEntity is not null it is also cast to a
        /// weapon for the colour comparison, so it has to be one. hideRarity hides the star row.
        /// </summary>
        public void SetUpWeapon (ItemEntityBase itemEntity, bool hideRarity = false, ItemEntityBase beforeItemEntity = null) {
            if ((itemEntity == null)) {
                this.UpdateHideWeapon();
            }
            else {
                this.UpdateWeapon(itemEntity, hideRarity, beforeItemEntity);
            }
            this._weapon.SetActive(true);
            this._engine.SetActive(false);
            this._chip.SetActive(false);
        }
        /// <summary>
        /// Fills and shows the engine section. Both itemEntity and any non-null beforeItemEntity
        /// are cast to engine entities.
        /// </summary>
        public void SetUpEngine (ItemEntityBase itemEntity, bool hideRarity = false, ItemEntityBase beforeItemEntity = null) {
            if ((itemEntity == null)) {
                this.UpdateHideEngine();
            }
            else {
                this.UpdateEngine(itemEntity, hideRarity, beforeItemEntity);
            }
            this._weapon.SetActive(false);
            this._engine.SetActive(true);
            this._chip.SetActive(false);
        }
        /// <summary>
        /// Fills and shows the chip section from master data alone. There is no comparison or
        /// rarity handling.
        /// </summary>
        public void SetUpChip (ItemEntityBase itemEntity) {
            if ((itemEntity == null)) {
                this.UpdateHideChip();
            }
            else {
                this.UpdateChip(itemEntity);
            }
            this._weapon.SetActive(false);
            this._engine.SetActive(false);
            this._chip.SetActive(true);
        }
        /// <summary>
        /// Writes every weapon text, then the comparison colours, attribute, range type, damage
        /// level, rarity stars, type label and icon, and the antiaircraft marker, in that order.
        /// </summary>
        private void UpdateWeapon (ItemEntityBase itemEntity, bool hideRarity, ItemEntityBase beforeItemEntity) {
            this._textNameWeapon.text = itemEntity.MasterData.PublicName;
            // This is a direct cast, so an item that is not a weapon throws InvalidCastException
            // after the name text has already been written.
            ItemVehicleWeaponEntity itemVehicleWeaponEntity = (ItemVehicleWeaponEntity)itemEntity;
            this._textAttackWeapon.text = string.Format("{0}", itemVehicleWeaponEntity.Attack);
            this._textDefenseWeapon.text = string.Format("{0}", itemVehicleWeaponEntity.Defence);
            if ((itemVehicleWeaponEntity.IsBulletInfinity == true)) {
                this._textMagazine.text = string.Format("∞");
            }
            else {
                // Each count is right-aligned to width 2. For example, 5 of 30 rounds gives "
                // 5/30".
                this._textMagazine.text = string.Format("{0,2}/{1,2}", itemVehicleWeaponEntity.BulletCount, itemVehicleWeaponEntity.MasterData.Magazine);
            }
            // The F specifier prints fixed-point with the culture's default decimals. For example,
            // 1.5 becomes "1.50t" under the usual two-decimal setting.
            this._textWeightWeapon.text = string.Format("{0:F}t", itemVehicleWeaponEntity.Weight);
            this._textRangeDistance.text = string.Format("{0}m", itemVehicleWeaponEntity.MasterData.RangeDistance);
            this._textAccuracyWeapon.text = string.Format("+{0}%", itemVehicleWeaponEntity.Accuracy);
            this._textCriticalWeapon.text = string.Format("+{0}%", itemVehicleWeaponEntity.MasterData.CriticalRate);
            // Colours are reset first so that, when no before item is given, nothing keeps a
            // colour from an earlier comparison.
            this.SetWeaponTextColorNormal();
            if ((beforeItemEntity != null)) {
                ItemVehicleWeaponEntity itemVehicleWeaponEntity2 = (ItemVehicleWeaponEntity)beforeItemEntity;
                this.ChangeTextColor((float)((float)itemVehicleWeaponEntity.Attack), (float)((float)itemVehicleWeaponEntity2.Attack), _textAttackWeapon, false);
                this.ChangeTextColor((float)((float)itemVehicleWeaponEntity.Defence), (float)((float)itemVehicleWeaponEntity2.Defence), _textDefenseWeapon, false);
                // Weight passes true, so a lighter weapon counts as better. For example, 2.0 after
                // against 3.0 before makes before > after, which picks the swapped negative
                // colour, and that is the positive colour.
                this.ChangeTextColor((float)((float)itemVehicleWeaponEntity.Weight), (float)((float)itemVehicleWeaponEntity2.Weight), _textWeightWeapon, true);
                this.ChangeTextColor((float)((float)itemVehicleWeaponEntity.Accuracy), (float)((float)itemVehicleWeaponEntity2.Accuracy), _textAccuracyWeapon, false);
                this.ChangeTextColor((float)((float)itemVehicleWeaponEntity.MasterData.CriticalRate), (float)((float)itemVehicleWeaponEntity2.MasterData.CriticalRate), _textCriticalWeapon, false);
                this.ChangeTextColor((float)((float)itemVehicleWeaponEntity.MasterData.RangeDistance), (float)((float)itemVehicleWeaponEntity2.MasterData.RangeDistance), _textRangeDistance, false);
                // The magazine is compared by the UiUtils sort value rather than by the displayed
                // text, which can be "∞" or a count pair.
                var sortParamMagazine = UiUtils.GetSortParamMagazine(itemVehicleWeaponEntity);
                var sortParamMagazine2 = UiUtils.GetSortParamMagazine(itemVehicleWeaponEntity2);
                this.ChangeTextColor((float)((float)sortParamMagazine), (float)((float)sortParamMagazine2), _textMagazine, false);
            }
            // Sets the localized attribute label. An attribute with no case here leaves the text
            // from the previous fill.
            switch (itemVehicleWeaponEntity.MasterData.AttackAttribute) {
                case AttackAttribute.PHYSICAL:
                    this._textAttackAttribute.text = string.Format("{0}", TextUtils.GetMessage("ui_110_00_0062"));
                    break;
                case AttackAttribute.FIRE:
                    this._textAttackAttribute.text = string.Format("{0}", TextUtils.GetMessage("ui_110_00_0063"));
                    break;
                case AttackAttribute.BEAM:
                    this._textAttackAttribute.text = string.Format("{0}", TextUtils.GetMessage("ui_110_00_0067"));
                    break;
                case AttackAttribute.LIGHTNING:
                    this._textAttackAttribute.text = string.Format("{0}", TextUtils.GetMessage("ui_110_00_0064"));
                    break;
                case AttackAttribute.SONIC:
                    this._textAttackAttribute.text = string.Format("{0}", TextUtils.GetMessage("ui_110_00_0065"));
                    break;
                case AttackAttribute.COLD:
                    this._textAttackAttribute.text = string.Format("{0}", TextUtils.GetMessage("ui_110_00_0066"));
                    break;
                case AttackAttribute.INSTADEATH:
                    this._textAttackAttribute.text = string.Format("{0}", TextUtils.GetMessage("ui_110_00_0068"));
                    break;
            }
            // The root is shown and every icon is cleared, then at most one is enabled. PHYSICAL
            // and unlisted attributes leave the root visible with no icon.
            _attributeRoot.gameObject.SetActive(true);
            foreach ( var iconObject in this._attributeIcon ) {
                iconObject.SetActive(false);
            }
            switch (itemVehicleWeaponEntity.MasterData.AttackAttribute) {
                case AttackAttribute.FIRE:
                    this._attributeIcon[0].SetActive(true);
                    break;
                case AttackAttribute.LIGHTNING:
                    this._attributeIcon[1].SetActive(true);
                    break;
                case AttackAttribute.SONIC:
                    this._attributeIcon[2].SetActive(true);
                    break;
                case AttackAttribute.COLD:
                    this._attributeIcon[3].SetActive(true);
                    break;
                case AttackAttribute.BEAM:
                    this._attributeIcon[4].SetActive(true);
                    break;
                case AttackAttribute.INSTADEATH:
                    this._attributeIcon[5].SetActive(true);
                    break;
            }
            this._textRangeType.text = UiUtils.GetVehicleWeaponRangeName(itemVehicleWeaponEntity);
            // The damage label is wrapped in a colour tag that goes from normal through yellow and
            // orange to red as the condition worsens. An unlisted condition keeps the previous
            // text.
            BrokenVehiclePartUtils.DamagedCondition damagedCondition = itemVehicleWeaponEntity.RequestDamagedCondition();
            switch (damagedCondition) {
                case BrokenVehiclePartUtils.DamagedCondition.NORMAL:
                    this._textBreakLvelWeapon.text = TextUtils.InsertColorTag(string.Format("{0}", TextUtils.GetMessage("ui_110_00_0051")), UiUtils.ColorType.NORMAL);
                    break;
                case BrokenVehiclePartUtils.DamagedCondition.SMALL_BROKEN:
                    this._textBreakLvelWeapon.text = TextUtils.InsertColorTag(string.Format("{0}", TextUtils.GetMessage("ui_110_00_0052")), UiUtils.ColorType.YELLOW);
                    break;
                case BrokenVehiclePartUtils.DamagedCondition.MEDIUM_BROKEN:
                    this._textBreakLvelWeapon.text = TextUtils.InsertColorTag(string.Format("{0}", TextUtils.GetMessage("ui_110_00_0053")), UiUtils.ColorType.ORANGE);
                    break;
                case BrokenVehiclePartUtils.DamagedCondition.LARGE_BROKEN:
                    this._textBreakLvelWeapon.text = TextUtils.InsertColorTag(string.Format("{0}", TextUtils.GetMessage("ui_110_00_0054")), UiUtils.ColorType.RED);
                    break;
            }
            _textBreakLvelWeapon.fontMaterial = _materialTextNormal;
            if ((hideRarity == true)) {
                this._rarityRootWeapon.gameObject.SetActive(false);
            }
            else {
                this._rarityRootWeapon.gameObject.SetActive(true);
                for ( int i = 0; (i < this._rarityWeapon.Length); i = (i + 1) ) {
                    // Stars with index below Rarity + 1 are shown. For example, rarity 2 shows
                    // indices 0 to 2, which is three stars. A rarity at or past the array length
                    // shows every star.
                    if ((i < (itemVehicleWeaponEntity.Rarity + 1))) {
                        this._rarityWeapon[i].gameObject.SetActive(true);
                    }
                    else {
                        this._rarityWeapon[i].gameObject.SetActive(false);
                    }
                }
            }
            // Sets the type label and atlas icon for the three known types. NONE throws
            // ArgumentOutOfRangeException, so the type root, antiaircraft marker and the caller's
            // section switching are not reached.
            switch (itemVehicleWeaponEntity.MasterData.Type) {
                case MmItemVehicleWeapon.VehicleWeaponType.CANNON:
                    this._textTypeWeapon.text = string.Format("{0}", TextUtils.GetMessage("ui_110_10_0030"));
                    this._imageTypeWeapon.sprite = this._weponIconAtlas.GetSprite(itemVehicleWeaponEntity.MasterData.IconDefocusName);
                    break;
                case MmItemVehicleWeapon.VehicleWeaponType.MACHINE_GUN:
                    this._textTypeWeapon.text = string.Format("{0}", TextUtils.GetMessage("ui_110_10_0031"));
                    this._imageTypeWeapon.sprite = this._weponIconAtlas.GetSprite(itemVehicleWeaponEntity.MasterData.IconDefocusName);
                    break;
                case MmItemVehicleWeapon.VehicleWeaponType.SE:
                    this._textTypeWeapon.text = string.Format("{0}", TextUtils.GetMessage("ui_110_10_0032"));
                    this._imageTypeWeapon.sprite = this._weponIconAtlas.GetSprite(itemVehicleWeaponEntity.MasterData.IconDefocusName);
                    break;
                case MmItemVehicleWeapon.VehicleWeaponType.NONE:
                    throw new ArgumentOutOfRangeException(itemVehicleWeaponEntity.MasterData.Type.ToString());
            }
            this._typeRootWeapon.gameObject.SetActive(true);
            // The antiaircraft marker follows the master data flag and is set both ways, so a
            // marker left from a previous item is cleared.
            if ((itemVehicleWeaponEntity.MasterData.Antiaircraft == true)) {
                this._antiaircraftRootObj.SetActive(true);
            }
            else {
                this._antiaircraftRootObj.SetActive(false);
            }
        }
        /// <summary>
        /// Placeholder for an unknown weapon. Every text gets "？？？" with its unit, and the rarity,
        /// type, antiaircraft and attribute widgets are hidden.
        /// </summary>
        private void UpdateHideWeapon () {
            this._textNameWeapon.text = ("？？？");
            this._textAttackWeapon.text = ("？？？");
            this._textDefenseWeapon.text = ("？？？");
            this._textMagazine.text = ("？？？");
            // A string ignores the F specifier, so this gives "？？？t".
            this._textWeightWeapon.text = string.Format("{0:F}t", "？？？");
            this._textRangeDistance.text = string.Format("{0}m", "？？？");
            this._textAccuracyWeapon.text = string.Format("{0}%", "？？？");
            this._textCriticalWeapon.text = string.Format("{0}%", "？？？");
            // Compared texts go back to the normal colour, so a prior comparison does not tint the
            // placeholders.
            this.SetWeaponTextColorNormal();
            this._textAttackAttribute.text = ("？？？");
            // The range type gets two placeholders separated by a space.
            this._textRangeType.text = string.Format("{0} {1}", "？？？", "？");
            // The damage label is emptied rather than filled with a placeholder.
            this._textBreakLvelWeapon.text = ("");
            _textBreakLvelWeapon.fontMaterial = _materialTextNormal;
            this._rarityRootWeapon.gameObject.SetActive(false);
            this._typeRootWeapon.gameObject.SetActive(false);
            this._antiaircraftRootObj.SetActive(false);
            this._attributeRoot.gameObject.SetActive(false);
        }
        /// <summary>
        /// Engine version of the weapon fill. Its cast, like the weapon one, throws for other item
        /// types.
        /// </summary>
        private void UpdateEngine (ItemEntityBase itemEntity, bool hideRarity, ItemEntityBase beforeItemEntity) {
            ItemVehicleEngineEntity itemVehicleEngineEntity = (ItemVehicleEngineEntity)itemEntity;
            this._textNameEngine.text = string.Format("{0}", itemEntity.MasterData.PublicName);
            // Load capacity and weight use the same fixed-point "t" format as weapon weight.
            this._textCapacityEngine.text = string.Format("{0:F}t", itemVehicleEngineEntity.LoadCapability);
            this._textDefenseEngine.text = string.Format("{0}", itemVehicleEngineEntity.Defence);
            this._textWeightEngine.text = string.Format("{0:F}t", itemVehicleEngineEntity.Weight);
            // Same damage label and colour-tag mapping as the weapon fill, written to the engine's
            // break-level text.
            switch (itemVehicleEngineEntity.RequestDamagedCondition()) {
                case BrokenVehiclePartUtils.DamagedCondition.NORMAL:
                    this._textBreakLvelEngine.text = TextUtils.InsertColorTag(string.Format("{0}", TextUtils.GetMessage("ui_110_00_0051")), UiUtils.ColorType.NORMAL);
                    break;
                case BrokenVehiclePartUtils.DamagedCondition.SMALL_BROKEN:
                    this._textBreakLvelEngine.text = TextUtils.InsertColorTag(string.Format("{0}", TextUtils.GetMessage("ui_110_00_0052")), UiUtils.ColorType.YELLOW);
                    break;
                case BrokenVehiclePartUtils.DamagedCondition.MEDIUM_BROKEN:
                    this._textBreakLvelEngine.text = TextUtils.InsertColorTag(string.Format("{0}", TextUtils.GetMessage("ui_110_00_0053")), UiUtils.ColorType.ORANGE);
                    break;
                case BrokenVehiclePartUtils.DamagedCondition.LARGE_BROKEN:
                    this._textBreakLvelEngine.text = TextUtils.InsertColorTag(string.Format("{0}", TextUtils.GetMessage("ui_110_00_0054")), UiUtils.ColorType.RED);
                    break;
            }
            _textBreakLvelEngine.fontMaterial = _materialTextNormal;
            if ((hideRarity == true)) {
                this._rarityRootEngine.gameObject.SetActive(false);
            }
            else {
                this._rarityRootEngine.gameObject.SetActive(true);
                // Same star rule as the weapon: Rarity + 1 stars, capped at the array length.
                for ( int i = 0; (i < this._rarityEngine.Length); i = (i + 1) ) {
                    if ((i < (itemVehicleEngineEntity.Rarity + 1))) {
                        this._rarityEngine[i].gameObject.SetActive(true);
                    }
                    else {
                        this._rarityEngine[i].gameObject.SetActive(false);
                    }
                }
            }
            // Here the colour reset comes after the rarity stars. The reset still runs before any
            // comparison, so the result matches the weapon order.
            this.SetEngineTextColorNormal();
            if ((beforeItemEntity != null)) {
                ItemVehicleEngineEntity itemVehicleEngineEntity2 = (ItemVehicleEngineEntity)beforeItemEntity;
                // Higher load capacity and defence count as better, while weight passes true so
                // lower counts as better.
                this.ChangeTextColor((float)((float)itemVehicleEngineEntity.LoadCapability), (float)((float)itemVehicleEngineEntity2.LoadCapability), _textCapacityEngine, false);
                this.ChangeTextColor((float)((float)itemVehicleEngineEntity.Defence), (float)((float)itemVehicleEngineEntity2.Defence), _textDefenseEngine, false);
                this.ChangeTextColor((float)((float)itemVehicleEngineEntity.Weight), (float)((float)itemVehicleEngineEntity2.Weight), _textWeightEngine, true);
            }
        }
        /// <summary>
        /// Placeholder for an unknown engine. It has no type, attribute or antiaircraft widgets to
        /// hide, only the star row.
        /// </summary>
        private void UpdateHideEngine () {
            this._textNameEngine.text = ("？？？");
            this._textCapacityEngine.text = ("？？？");
            this._textDefenseEngine.text = ("？？？");
            this._textWeightEngine.text = string.Format("{0:F}t", ("？？？"));
            this._textBreakLvelEngine.text = ("");
            this._rarityRootEngine.gameObject.SetActive(false);
            this.SetEngineTextColorNormal();
        }
        /// <summary>
        /// Chip details are the name and description straight from master data.
        /// </summary>
        private void UpdateChip (ItemEntityBase itemEntity) {
            this._textNameChip.text = (itemEntity.MasterData.PublicName);
            this._textDescriptionChip.text = (itemEntity.MasterData.Description);
        }
        /// <summary>
        /// An unknown chip gets a placeholder name and an empty description.
        /// </summary>
        private void UpdateHideChip () {
            this._textNameChip.text = ("？？？");
            this._textDescriptionChip.text = ("");
        }
        /// <summary>
        /// Deactivates all three sections and leaves their texts and colours as they are, so a
        /// later SetUp call only has to refill and reactivate one of them.
        /// </summary>
        public void HideAll () {
            this._weapon.SetActive(false);
            this._engine.SetActive(false);
            this._chip.SetActive(false);
        }
        /// <summary>
        /// Colours one text by comparing after with before. A lower after gets the negative colour,
        /// a higher one the positive colour, and an exactly equal float the normal colour. For
        /// example, attack 12 against 10 gives positive. reverseColorFlag swaps positive and
        /// negative for stats where less is better.
        /// </summary>
        private void ChangeTextColor (float after, float before, TextMeshProUGUI text, bool reverseColorFlag = false) {
            Color normalColor = this._textColorNormal;
            Color colorPositive = this._textColorPositive;
            Color colorNegative = this._textColorNegative;
            if ((reverseColorFlag == true)) {
                colorPositive = this._textColorNegative;
                colorNegative = this._textColorPositive;
            }
            if ((before > after)) {
                text.color = colorNegative;
            }
            else {
                if ((before < after)) {
                    text.color = colorPositive;
                }
                else {
                    text.color = normalColor;
                }
            }
        }
        /// <summary>
        /// Resets every weapon text that UpdateWeapon can recolour. The name, attribute, range
        /// type, damage level and type texts are not touched.
        /// </summary>
        private void SetWeaponTextColorNormal () {
            this._textAttackWeapon.color = _textColorNormal;
            this._textDefenseWeapon.color = _textColorNormal;
            this._textWeightWeapon.color = _textColorNormal;
            this._textAccuracyWeapon.color = _textColorNormal;
            this._textCriticalWeapon.color = _textColorNormal;
            this._textMagazine.color = _textColorNormal;
            this._textRangeDistance.color = _textColorNormal;
        }
        /// <summary>
        /// Resets the three engine texts that UpdateEngine can recolour.
        /// </summary>
        private void SetEngineTextColorNormal () {
            this._textCapacityEngine.color = _textColorNormal;
            this._textDefenseEngine.color = _textColorNormal;
            this._textWeightEngine.color = _textColorNormal;
        }
        /// <summary>
        /// Fires the star trigger chosen by rarityCount on the weapon result animator.
        /// </summary>
        public void StartAnimationWeaponStar (int rarityCount) {
            StartAnimationRarityStar(_animatorWeapon, rarityCount);
        }
        /// <summary>
        /// Same as the weapon version, but on the engine result animator.
        /// </summary>
        public void StartAnimationEngineStar (int rarityCount) {
            StartAnimationRarityStar(_animatorEngine, rarityCount);
        }
        /// <summary>
        /// rarityCount is a zero-based index into five triggers, so 0 fires "star_1" and 4 fires
        /// "star_5". A value of 5 or more, or a null animator, fires nothing.
        /// </summary>
        private void StartAnimationRarityStar (Animator animator, int rarityCount) {
            List<string> triggerList = new List<string>();
            triggerList.Add("star_1");
            triggerList.Add("star_2");
            triggerList.Add("star_3");
            triggerList.Add("star_4");
            triggerList.Add("star_5");
            if ((triggerList.Count > rarityCount && animator != null)) { 
                animator.SetTrigger(triggerList[rarityCount]);
            }
        }
    }
}
