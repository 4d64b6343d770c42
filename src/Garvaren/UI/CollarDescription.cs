/*
 * Fills an equipment detail panel for a collar with its name, rarity, mods, dog type, two numeric
 * stats and a list of mod effect lines. The three SetItemDescription overloads take an owned item,
 * an owned item together with the one it would replace, or a master record. Each overload falls
 * back to SetNullItem when given null. For owned items, each stat is shown against its master
 * value, and when the two differ the difference is added in parentheses. The compare overload also
 * passes a DiffParam so the unit can mark the change. Titles come from the message master in
 * OnInitialize, and one shared StringBuilder builds every line.
 */
using System.Collections.Generic;
using System.Text;
using Dogs.Character;
using Dogs.Core;
using Dogs.Item;
using Dogs.Master;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Garvaren.UI
{
    /// <summary>
    /// 首輪の詳細説明クラス
    /// </summary>
    public class CollarDescription : EquipItemDescriptionBase
    {
        /// <summary>
        /// ゲージ必要値の表示部
        /// </summary>
        [SerializeField] private ItemDescriptionUnit _reloadTimeUnit;

        /// <summary>
        /// 爆弾威力の表示部
        /// </summary>
        [SerializeField] private ItemDescriptionUnit _bomAttackUnit;

        /// <summary>
        /// 首輪の名前
        /// </summary>
        private readonly List<string> _collarActionsId = new List<string>
        {
            "MOD_CANNON_RUSH", "MOD_VULCAN_RUSH", "MOD_SE_RUSH", "MOD_GRAND_RUSH"
        };

        /// <summary>
        /// 速度増加率
        /// </summary>
        private string speedUpRatioTitle;

        /// <summary>
        /// 体力回復量
        /// </summary>
        private string cureUpTitle;

        /// <summary>
        /// 継続回復
        /// </summary>
        private string cureOfTimeTitle;

        /// <summary>
        /// ダメージ軽減
        /// </summary>
        private string damageReductionTitle;

        /// <summary>
        /// 短縮回避
        /// </summary>
        private string quickDodgeTitle;

        /// <summary>
        /// 文字列連結用StringBuilder
        /// </summary>
        private StringBuilder stringBuilder = new StringBuilder();

        /// <summary>
        /// MOD追加効果を表示するかどうか
        /// </summary>
        [SerializeField, Header("MOD追加効果を表示するか")]
        private bool _visibleModEfficients = true;

        /// <summary>
        /// Modの効果を表示するテキスト
        /// </summary>
        [SerializeField] private MenuText[] _modEfficientsText;

        /// <summary>
        /// 首輪の要素
        /// </summary>
        private enum CollarElements
        {
            /// <summary>
            /// リロード時間
            /// 数値がデカイ方が良い動作
            /// </summary>
            RELOAD,

            /// <summary>
            /// 爆弾威力
            /// </summary>
            BOM,
        }

        /// <summary>
        /// 初期化
        /// </summary>
        protected override void OnInitialize()
        {
            // Keys 0 and 1 must stay in step with the CollarElements order, because SetTitle looks
            // titles up by casting RELOAD and BOM to int.
            elementsTitle = new Dictionary<int, string>()
            {
                { 0, (string)MasterManager.MessageTexts.Find("COLLAR_GAUGE_REQUIRED_VALUE").Text },
                { 1, (string)MasterManager.MessageTexts.Find("COLLAR_BOMB_ATTACK").Text },
            };

            // These titles are read once here and reused by SetModEfficientsText; if that runs
            // before OnInitialize, the appended titles are null and the lines show no title.
            speedUpRatioTitle = (string)MasterManager.MessageTexts.Find("COLLAR_SPEED_UP_RATIO").Text;
            cureUpTitle = (string)MasterManager.MessageTexts.Find("COLLAR_CURE_UP").Text;
            cureOfTimeTitle = (string)MasterManager.MessageTexts.Find("ARMOR_CURE_OF_TIME").Text;
            damageReductionTitle = (string)MasterManager.MessageTexts.Find("ARMOR_DAMAGE_REDUCTION").Text;
            quickDodgeTitle = (string)MasterManager.MessageTexts.Find("ARMOR_QUICK_DODGE").Text;
        }

        /// <summary>
        /// 項目名を変更するメソッド
        ///
        /// WAY追加分を表示するかどうか
        /// </summary>
        protected override void SetTitle()
        {
            // This depends on OnInitialize having filled elementsTitle; a missing key makes the
            // dictionary indexer throw.
            _reloadTimeUnit.SetTitle(elementsTitle[(int)CollarElements.RELOAD]);
            _bomAttackUnit.SetTitle(elementsTitle[(int)CollarElements.BOM]);

            // The whole mod effect plate follows the inspector flag, but SetModEfficientsText
            // still writes the lines inside it either way.
            _modEfficientPlate.SetActive(_visibleModEfficients);
        }

        /// <summary>
        /// 首輪の説明文を設定
        /// </summary>
        /// <param name="item"></param>
        /// <param name="descriptionVisible"></param>
        public override void SetItemDescription(ItemEntity item, bool descriptionVisible = true)
        {
            if (item is null)
            {
                SetNullItem();
                return;
            }

            // The master record for this item supplies the default that each stat is measured
            // against.
            var param = MasterManager.Items.Find(item.ItemId);

            //名前とレア度
            SetName(item.PublicName, item.GetModTotalScore());
            SetRarity(item.Rarity);
            SetMod(item.Mods, item.Rarity);
            SetDogTypeIcon(item.EquipableDogType);

            // Without a previous item there is no change to mark, so these overloads pass
            // DiffParam.noneDiff.
            SetReloadTime(item.ReloadingTime, param.ReloadingTime);
            SetBomAttack(item.BulletCapacity, param.BulletCapacity);

            SetDescriptionVisible(false);
            SetModEfficientsText(item.Mods);
        }

        /// <summary>
        /// 首輪の説明文を設定
        /// </summary>
        /// <param name="item"></param>
        /// <param name="previousItem"></param>
        /// <param name="descriptionVisible"></param>
        public override void SetItemDescription(ItemEntity item, ItemEntity previousItem, bool descriptionVisible = true)
        {
            if (item is null)
            {
                SetNullItem();
                return;
            }

            var param = MasterManager.Items.Find(item.ItemId);

            //名前とレア度
            SetName(item.PublicName, item.GetModTotalScore());
            SetRarity(item.Rarity);
            SetMod(item.Mods, item.Rarity);
            SetDogTypeIcon(item.EquipableDogType);

            SetDescriptionVisible(false);
            SetModEfficientsText(item.Mods);

            // With nothing to compare against, both stats are flagged UP using the item's own
            // value.
            if (previousItem is null)
            {
                SetReloadTime(item.ReloadingTime, param.ReloadingTime,new DiffParam(ItemDescriptionUnit.StatusDiff.UP ,item.ReloadingTime));
                SetBomAttack(item.BulletCapacity, param.BulletCapacity,new DiffParam(ItemDescriptionUnit.StatusDiff.UP ,item.BulletCapacity));
            }
            else
            {
                // Each stat is compared with the item being replaced. Reload time passes true as
                // CompareDiff's last argument and bomb attack passes false.
                SetReloadTime(item.ReloadingTime, param.ReloadingTime, CompareDiff(item.ReloadingTime, previousItem.ReloadingTime, true));
                SetBomAttack(item.BulletCapacity, param.BulletCapacity, CompareDiff(item.BulletCapacity, previousItem.BulletCapacity, false));
            }
        }

        /// <summary>
        /// Nullitemの時の説明文を設定
        /// </summary>
        private void SetNullItem()
        {
            // Every field is reset so that nothing from an earlier item stays on screen: rarity
            // becomes -1, mods and dog type are cleared, both stats show hyphen and the mod lines
            // are emptied.
            SetName(UiUtils.GetTextMessageMaster("COMMON_NO_EQUIP"), 0);
            SetRarity(-1);
            SetMod(null, 0);
            SetDogTypeIcon(DogType.NONE);
            SetReloadTime(hyphen);
            SetBomAttack(hyphen);

            SetDescriptionVisible(false);
            SetModEfficientsText(null);
        }

        /// <summary>
        /// 新規取得の説明文を設定
        /// </summary>
        /// <param name="param"></param>
        /// <param name="descriptionVisible">説明文の表示非表示設定</param>
        public override void SetItemDescription(MmItem.Param param, bool descriptionVisible = true)
        {
            if (param is null)
            {
                SetNullItem();
                return;
            }

            //名前とレア度
            SetName(param.PublicName, 0);
            // A master record has no mods and no per-item values, so the score is 0 and both stats
            // are plain CheckDigit text with no difference.
            SetRarity(param.FixedRarity);
            SetMod(null, 0);
            SetDogTypeIcon(param.EquipableDogType);
            SetReloadTime(CheckDigit(param.ReloadingTime).ToString());
            SetBomAttack(CheckDigit(param.BulletCapacity).ToString());

            SetDescriptionVisible(false);
            SetModEfficientsText(null);
        }

        /// <summary>
        /// index0の設定
        /// </summary>
        /// <param name="time"></param>
        /// <param name="defaultTime"></param>
        /// <param name="diffParam"></param>
        public void SetReloadTime(float time, float defaultTime, DiffParam diffParam)
        {
            // The builder is shared with SetBomAttack and SetModEfficientsText, so it is cleared
            // first and read with ToString before any other method reuses it.
            stringBuilder.Clear();
            stringBuilder.Append(CheckDigit(time));
            // The difference part appears only when the item's value differs from the master
            // value. For example, 12 against a master 10 gives CheckDigit(12), then fontSizeTag,
            // then Subtruct's result in parentheses; 10 against 10 gives just the number.
            if (!IsValueEqual(time, defaultTime))
            {
                var result = Subtruct(time, defaultTime);
                stringBuilder.Append(fontSizeTag);
                stringBuilder.Append("(");
                stringBuilder.Append(result);
                stringBuilder.Append(")");
            }

            _reloadTimeUnit.SetValues(stringBuilder.ToString(), diffParam);
        }

        /// <summary>
        /// index0の設定
        /// </summary>
        /// <param name="time"></param>
        /// <param name="defaultTime"></param>
        public void SetReloadTime(float time, float defaultTime)
        {
            // This is the no-comparison overload, which passes DiffParam.noneDiff.
            SetReloadTime(time, defaultTime, DiffParam.noneDiff);
        }

        /// <summary>
        /// index0の設定
        /// </summary>
        public void SetReloadTime(string time)
        {
            // This raw string path is used for the hyphen and for master records, and applies no
            // difference or DiffParam.
            _reloadTimeUnit.SetValues(time);
        }

        /// <summary>
        /// index1の設定
        /// </summary>
        /// <param name="attack"></param>
        /// <param name="defaultAttack"></param>
        /// <param name="diffParam"></param>
        public void SetBomAttack(int attack, int defaultAttack, DiffParam diffParam)
        {
            stringBuilder.Clear();
            // Unlike reload time, the attack is appended as an int without going through
            // CheckDigit.
            stringBuilder.Append(attack);
            if (!IsValueEqual(attack, defaultAttack))
            {
                // The difference is cast to float before it is appended.
                var result = (float)Subtruct(attack, defaultAttack);
                stringBuilder.Append(fontSizeTag);
                stringBuilder.Append("(");
                stringBuilder.Append(result);
                stringBuilder.Append(")");
            }

            _bomAttackUnit.SetValues(stringBuilder.ToString(), diffParam);
        }

        /// <summary>
        /// index1の設定
        /// </summary>
        /// <param name="attack"></param>
        /// <param name="defaultAttack"></param>
        public void SetBomAttack(int attack, int defaultAttack)
        {
            SetBomAttack(attack, defaultAttack, DiffParam.noneDiff);
        }

        /// <summary>
        /// index1の設定
        /// </summary>
        /// <param name="attack"></param>
        public void SetBomAttack(string attack)
        {
            _bomAttackUnit.SetValues(attack);
        }

        /// <summary>
        /// Modの効果を設定
        /// </summary>
        private void SetModEfficientsText(List<ModEntity> modList)
        {
            // slot counts filled lines. Only non-zero effects take a line, packed from the top in
            // fixed order: speed, cure, cure over time, damage reduction, quick dodge.
            int slot = 0;
            // Each effect is totalled over the mods by its process type; a total of zero means
            // that effect gets no line.
            var speedRatio = ModEffecientSum(MmMod.ProcessType.SPEED_RATIO, modList);
            if (speedRatio != 0)
            {
                stringBuilder.Clear();
                stringBuilder.Append(speedUpRatioTitle);
                stringBuilder.Append(" ");
                stringBuilder.Append(speedRatio);
                // Speed, cure, damage reduction and quick dodge lines end in a percent sign; the
                // cure-over-time line does not.
                stringBuilder.Append("%");
                // _modEfficientsText needs one line for every non-zero effect, up to five, or this
                // index runs past the end of the array.
                _modEfficientsText[slot].text = stringBuilder.ToString();
                slot++;
            }

            var cureUp = ModEffecientSum(MmMod.ProcessType.CURE_UP, modList);
            if (cureUp != 0)
            {
                stringBuilder.Clear();
                stringBuilder.Append(cureUpTitle);
                stringBuilder.Append(" ");
                stringBuilder.Append(cureUp);
                stringBuilder.Append("%");
                _modEfficientsText[slot].text = stringBuilder.ToString();
                slot++;
            }

            var cureOfTime = ModEffecientSum(MmMod.ProcessType.CURE_OF_TIME, modList);
            if (cureOfTime != 0)
            {
                //表記バグ防止関数使わない
                stringBuilder.Clear();
                stringBuilder.Append(cureOfTimeTitle);
                stringBuilder.Append(" ");
                stringBuilder.Append(cureOfTime);
                _modEfficientsText[slot].text = stringBuilder.ToString();
                slot++;
            }

            var damageReductionRatio = ModEffecientSum(MmMod.ProcessType.DAMAGE_REDUCTION_RATIO, modList);
            if (damageReductionRatio != 0)
            {
                stringBuilder.Clear();
                stringBuilder.Append(damageReductionTitle);
                stringBuilder.Append(" ");
                stringBuilder.Append(damageReductionRatio);
                stringBuilder.Append("%");
                _modEfficientsText[slot].text = stringBuilder.ToString();
                slot++;
            }

            var quickDodge = ModEffecientSum(MmMod.ProcessType.QUICK_DODGE, modList);
            if (quickDodge != 0)
            {
                stringBuilder.Clear();
                stringBuilder.Append(quickDodgeTitle);
                stringBuilder.Append(" ");
                stringBuilder.Append(quickDodge);
                stringBuilder.Append("%");
                _modEfficientsText[slot].text = stringBuilder.ToString();
                slot++;
            }


            for (int i = slot; i < _modEfficientsText.Length; i++)
            {
                if (_modEfficientsText[i].text != string.Empty)
                {
                    _modEfficientsText[i].text = string.Empty;
                }
            }
        }
    }
}
