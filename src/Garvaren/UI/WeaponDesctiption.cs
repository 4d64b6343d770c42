/*
 * Fills a weapon's description panel with one titled unit each for attack, capacity, reload time,
 * fire interval, fire type and range. The three SetItemDescription overloads take an owned item
 * compared with a previous item, an owned item alone, or a master record; a null item shows a
 * no-equip name and hyphens. Numeric texts are built in one shared StringBuilder, with a size tag
 * and a bracketed suffix when the value differs from the master's base value. The comparison
 * overload also hands each unit a DiffParam. Titles are read from the message master in
 * OnInitialize and applied in SetTitle.
 */
using System.Collections.Generic;
using System.Text;
using Dogs.Core;
using Dogs.Item;
using Dogs.Master;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Garvaren.UI
{
    public class WeaponDesctiption : EquipItemDescriptionBase
    {

        #region Fields
        /// <summary>
        /// Each unit takes a title through SetTitle and a value text, with an optional DiffParam,
        /// through SetValues.
        /// </summary>
        [SerializeField]
        private ItemDescriptionUnit _attackUnit;
        [SerializeField]
        private ItemDescriptionUnit _capacityUnit;
        [SerializeField]
        private ItemDescriptionUnit _reloadUnit;
        [SerializeField]
        private ItemDescriptionUnit _fireIntervalUnit;
        [SerializeField]
        private ItemDescriptionUnit _bulletTypeUnit;
        [SerializeField]
        private ItemDescriptionUnit _rangeUnit;

        /// <summary>
        /// Indexes into elementsTitle. Members take the default values 0 to 5, so their order must
        /// match the integer keys in OnInitialize.
        /// </summary>
        enum Elements
        {
            ATTACK,
            BULLET_CAP,
            RELOAD,
            FIRE_INTERVAL,
            BUllET_TYPE,
            RAGNE
        }

        #endregion

        // 射撃方式の表示用Dictionary
        // テキストを直接`SetValues()`で与えても良いが、毎回MasterManager経由してテキストを取得するのが面倒なので
        // あらかじめここでテキストをローカライズしておく。
        Dictionary<int, string> _fireTypeDictioary;

        /// <summary>
        /// Shared by all the numeric setters; each one clears it before building its text.
        /// </summary>
        StringBuilder stringBuilder = new StringBuilder();

        /// <summary>
        /// Title texts keyed 0 to 5 in the Elements order, read once from the message master.
        /// </summary>
        protected override void OnInitialize()
        {
            elementsTitle = new Dictionary<int, string>()
            {
                // マスターから効果テキストを呼び出す。
                {0, MasterManager.MessageTexts.Find("COMMON_ATK").Text},
                {1, MasterManager.MessageTexts.Find("WEAPON_CAPACITY").Text},
                {2, MasterManager.MessageTexts.Find("WEAPON_RELOADTIME").Text},
                {3, MasterManager.MessageTexts.Find("WEAPON_INTERVAL").Text},
                {4, MasterManager.MessageTexts.Find("WEAPON_BULLETTYPE").Text},
                {5, MasterManager.MessageTexts.Find("WEAPON_RANGE").Text}
            };
        }
        protected override void SetTitle()
        {
            // All six titles are set in one try block, so a missing key stops at that unit and
            // leaves the later units and _modEfficientPlate as they were; every other exception
            // ends the method the same way.
            try
            {
                _attackUnit.SetTitle(elementsTitle[(int)Elements.ATTACK]);
                _capacityUnit.SetTitle(elementsTitle[(int)Elements.BULLET_CAP]);
                _reloadUnit.SetTitle(elementsTitle[(int)Elements.RELOAD]);
                _fireIntervalUnit.SetTitle(elementsTitle[(int)Elements.FIRE_INTERVAL]);
                _bulletTypeUnit.SetTitle(elementsTitle[(int)Elements.BUllET_TYPE]);
                _rangeUnit.SetTitle(elementsTitle[(int)Elements.RAGNE]);
                _modEfficientPlate.SetActive(false);
            }
            catch (System.Collections.Generic.KeyNotFoundException)
            {
                // アイテムカテゴリが追加された場合にタイトルが追加されていない場合は処理を中断する
                return;
            }
            catch(System.Exception)
            {
                return;
            }

        }

        /// <summary>
        /// A null item shows the no-equip layout. Otherwise the base values come from the item's
        /// master entry, and each stat gets a DiffParam measured against the previous item.
        /// </summary>
        public override void SetItemDescription(ItemEntity item, ItemEntity previousItem, bool descriptionVisible = true)
        {
            if(item == null)
            {
                SetNullItem();
                return;
            }

            // The master entry supplies the base values that the bracketed suffixes are measured
            // against.
            var master = MasterManager.Items.Find(item.ItemId);
            SetName(item.PublicName, item.GetModTotalScore());
            SetRarity(item.Rarity);
            SetMod(item.Mods, item.Rarity);
            SetDogTypeIcon(item.EquipableDogType);
            // The enum is passed as an int because SetFireType looks up its localized text by
            // integer key.
            SetFireType((int)item.FireType);
            SetDescriptionVisible(false);


            // With nothing to compare against, every stat, including reload time and fire
            // interval, is marked UP with the item's own value.
            if (previousItem == null)
            {
                // プレイヤーの武器が未所持の場合
                SetAttack(item.DamageMax, master.DamageMaxInit, item.FireType, item.FireOnece, new DiffParam(ItemDescriptionUnit.StatusDiff.UP, item.DamageMax));
                SetBulletCapacity(item.BulletCapacity, master.BulletCapacity, new DiffParam(ItemDescriptionUnit.StatusDiff.UP, item.BulletCapacity));
                SetReloadTime(item.ReloadingTime, master.ReloadingTime, new DiffParam(ItemDescriptionUnit.StatusDiff.UP, item.ReloadingTime));
                SetFireInterval(item.FireInterval, master.FireInterval, new DiffParam(ItemDescriptionUnit.StatusDiff.UP, item.FireInterval));
                SetRangeDistance(item.RangeDistance, master.RangeDistance, new DiffParam(ItemDescriptionUnit.StatusDiff.UP, item.RangeDistance));
            }
            else
            {
                // プレイヤー武器が既に所持している場合
                SetAttack(item.DamageMax, master.DamageMaxInit, item.FireType, item.FireOnece, CompareDiff(item.DamageMax, previousItem.DamageMax));
                SetBulletCapacity(item.BulletCapacity, master.BulletCapacity, CompareDiff(item.BulletCapacity, previousItem.BulletCapacity));
                // Reload time and fire interval are the only stats that pass true as CompareDiff's
                // third argument.
                SetReloadTime(item.ReloadingTime, master.ReloadingTime, CompareDiff(item.ReloadingTime, previousItem.ReloadingTime, true));
                SetFireInterval(item.FireInterval, master.FireInterval, CompareDiff(item.FireInterval, previousItem.FireInterval, true));
                SetRangeDistance(item.RangeDistance, master.RangeDistance, CompareDiff(item.RangeDistance, previousItem.RangeDistance));
            }

        }

        /// <summary>
        /// Shows the no-equip name, rarity -1, no mods and a hyphen in each stat unit.
        /// SetFireType(int.MinValue) falls into its hyphen branch as long as no fire type maps to
        /// that key.
        /// </summary>
        private void SetNullItem()
        {

            SetName(UiUtils.GetTextMessageMaster("COMMON_NO_EQUIP"), 0);
            SetRarity(-1);
            SetMod(null, 0);
            SetDogTypeIcon(DogType.NONE);
            SetAttack(hyphen);
            SetBulletCapacity(hyphen);
            SetReloadTime(hyphen);
            SetFireInterval(hyphen);
            SetFireType(int.MinValue);
            SetRangeDistance(hyphen);
            SetDescriptionVisible(false);
        }



        /// <summary>
        /// No comparison here: the setters without a DiffParam pass DiffParam.noneDiff, and
        /// capacity goes through the two-int overload, which passes no DiffParam at all.
        /// </summary>
        public override void SetItemDescription(ItemEntity item, bool descriptionVisible = true)
        {
            if(item == null)
            {
                SetNullItem();
                return;
            }

            var master = MasterManager.Items.Find(item.ItemId);

            SetName(item.PublicName, item.GetModTotalScore());
            SetRarity(item.Rarity);
            SetMod(item.Mods, item.Rarity);
            SetDogTypeIcon(item.EquipableDogType);
            SetAttack(item.DamageMax, master.DamageMaxInit, item.FireType, item.FireOnece);
            SetBulletCapacity(item.BulletCapacity, master.BulletCapacity);
            SetReloadTime(item.ReloadingTime, master.ReloadingTime);
            SetFireInterval(item.FireInterval, master.FireInterval);
            SetFireType((int)item.FireType);
            SetRangeDistance(item.RangeDistance, master.RangeDistance);
            SetDescriptionVisible(false);
        }

        /// <summary>
        /// A master record has no mods and a mod score of 0, and its stats are shown as plain
        /// numbers through the string overloads, with no base suffix.
        /// </summary>
        public override void SetItemDescription(MmItem.Param item, bool descriptionVisible = true)
        {
            if(item == null)
            {
                SetNullItem();
                return;
            }

            SetName(item.PublicName, 0);
            SetRarity(item.FixedRarity);
            SetMod(null, 0);
            SetDogTypeIcon(item.EquipableDogType);
            // マスターアイテムは何も強化されていないため、最大火力は初期火力と同じになる
            SetAttack(item.DamageMaxInit, item.DamageMaxInit, item.FireType, item.FireOnece);
            // Capacity is shown as the raw int, while the float stats are passed through
            // CheckDigit first.
            SetBulletCapacity(item.BulletCapacity.ToString());
            SetReloadTime(CheckDigit(item.ReloadingTime).ToString());
            SetFireInterval(CheckDigit(item.FireInterval).ToString());
            SetFireType((int)item.FireType);
            SetRangeDistance(CheckDigit(item.RangeDistance).ToString());
            SetDescriptionVisible(false);
        }

        /// <summary>
        /// 攻撃力のテキスト表示
        /// </summary>
        /// <param name="attack">攻撃力</param>
        public void SetAttack(string attack)
        {
            // Passes the text straight to the unit with no DiffParam; SetNullItem uses it for the
            // hyphen.
            _attackUnit.SetValues(attack);
        }

        /// <summary>
        /// 攻撃力のテキスト表示
        /// </summary>
        /// <param name="attack">攻撃力</param>
        /// <param name="defaultAttack">リファレンスとなる攻撃力</param>
        public void SetAttack(int attack, int defaultAttack, FireType fireType, int fireOnce)
        {
            // Delegates with DiffParam.noneDiff.
            SetAttack(attack, defaultAttack, fireType, fireOnce, DiffParam.noneDiff);
        }

        /// <summary>
        /// 攻撃力のテキスト表示
        /// </summary>
        /// <param name="attack">攻撃力</param>
        /// <param name="defaultAttack">リファレンスとなる攻撃力</param>
        public void SetAttack(int attack, int defaultAttack, FireType fireType, int fireOnce, DiffParam diffParam)
        {
            // For example, attack 120 with base 100 and radial fire of 5 per shot gives "120 × 5"
            // followed by fontSizeTag and "(+20)". Other fire types leave out the "× 5" part, and
            // when attack equals base only the number remains.
            stringBuilder.Clear();

            stringBuilder.Append(attack.ToString());

            // 1回射撃に対して、発射される数を加味して表記する
            if(fireType == FireType.RADIAL_SHOOTING)
            {
                stringBuilder.Append(" ");
                stringBuilder.Append("×");
                stringBuilder.Append(" ");
                stringBuilder.Append(fireOnce);
            }

            // 初期値と差分がある場合は"(+12)"のように表示する
            if(!IsValueEqual(attack, defaultAttack))
            {
                stringBuilder.Append(fontSizeTag);
                stringBuilder.Append("(");
                stringBuilder.Append("+");
                stringBuilder.Append(attack - defaultAttack);
                stringBuilder.Append(")");
            }

            _attackUnit.SetValues(stringBuilder.ToString(), diffParam);
        }

        /// <summary>
        /// 弾装填数のテキスト表示
        /// </summary>
        /// <param name="capacity">弾装填数</param>
        public void SetBulletCapacity(string capacity)
        {
            _capacityUnit.SetValues(capacity);
        }

        /// <summary>
        /// 弾装填数のテキスト表示
        /// </summary>
        /// <param name="capacity">弾装填数</param>
        /// <param name="defaultCapacity">リファレンスとなる弾装填数</param>
        public void SetBulletCapacity(int capacity, int defaultCapacity)
        {
            stringBuilder.Clear();

            stringBuilder.Append(capacity);

            // 初期値と差分がある場合は"(+12)"のように表示する
            if(!IsValueEqual(capacity, defaultCapacity))
            {
                stringBuilder.Append(fontSizeTag);
                stringBuilder.Append("(");
                stringBuilder.Append("+");
                stringBuilder.Append(capacity - defaultCapacity);
                stringBuilder.Append(")");
            }

            // Passes no DiffParam, unlike the three-argument overload that builds the same text.
            _capacityUnit.SetValues(stringBuilder.ToString());
        }

        /// <summary>
        /// 弾装填数のテキスト表示
        /// </summary>
        /// <param name="capacity">弾装填数</param>
        public void SetBulletCapacity(int capacity, DiffParam diffParam)
        {
            // Plain number with a diff marker and no base suffix.
            _capacityUnit.SetValues(capacity.ToString(), diffParam);
        }

        /// <summary>
        /// 弾装填数のテキスト表示
        /// </summary>
        /// <param name="capacity">弾装填数</param>
        /// <param name="defaultCapacity">リファレンスとなる弾装填数</param>
        public void SetBulletCapacity(int capacity, int defaultCapacity, DiffParam diffParam)
        {
            // For example, capacity 30 with base 24 gives "30", then fontSizeTag and "(+6)".
            stringBuilder.Clear();

            stringBuilder.Append(capacity);

            // 初期値と差分がある場合は"(+12)"のように表示する
            if(!IsValueEqual(capacity, defaultCapacity))
            {
                stringBuilder.Append(fontSizeTag);
                stringBuilder.Append("(");
                stringBuilder.Append("+");
                stringBuilder.Append(capacity - defaultCapacity);
                stringBuilder.Append(")");
            }

            _capacityUnit.SetValues(stringBuilder.ToString(), diffParam);
        }

        /// <summary>
        /// リロード速度のテキスト表示
        /// </summary>
        /// <param name="time"></param>
        public void SetReloadTime(string time)
        {
            _reloadUnit.SetValues(time);
        }

        /// <summary>
        /// リロード速度のテキスト表示
        /// </summary>
        /// <param name="time">リロード速度</param>
        /// <param name="defaultTime">リファレンスとなるリロード速度</param>
        public void SetReloadTime(float time, float defaultTime)
        {
            // Delegates with DiffParam.noneDiff.
            SetReloadTime(time, defaultTime, DiffParam.noneDiff);
        }

        /// <summary>
        /// リロード速度のテキスト表示
        /// </summary>
        /// <param name="time">リロード速度</param>
        /// <param name="defaultTime">リファレンスとなるリロード速度</param>
        public void SetReloadTime(float time, float defaultTime, DiffParam diffParam)
        {
            stringBuilder.Clear();

            // CheckDigit formats the time before it is appended.
            stringBuilder.Append(CheckDigit(time));

            // 初期値と差分がある場合は"(+12)"のように表示する
            if(!IsValueEqual(time, defaultTime))
            {
                // No "+" is added here, unlike in SetRangeDistance, so the suffix shows Subtruct's
                // result exactly as returned.
                var subtruct = Subtruct(time, defaultTime);
                stringBuilder.Append(fontSizeTag);
                stringBuilder.Append("(");
                stringBuilder.Append(subtruct);
                stringBuilder.Append(")");
            }

            _reloadUnit.SetValues(stringBuilder.ToString(), diffParam);
        }

        /// <summary>
        /// 連射速度のテキスト表示
        /// </summary>
        /// <param name="interval">連射速度</param>
        public void SetFireInterval(string interval)
        {
            _fireIntervalUnit.SetValues(interval);
        }

        /// <summary>
        /// 連射速度のテキスト表示
        /// </summary>
        /// <param name="interval">連射速度</param>
        /// <param name="defaultInterval">リファレンスとなる連射速度</param>
        public void SetFireInterval(float interval, float defaultInterval)
        {
            // Delegates with DiffParam.noneDiff.
            SetFireInterval(interval, defaultInterval, DiffParam.noneDiff);
        }

        /// <summary>
        /// 連射速度のテキスト表示
        /// </summary>
        /// <param name="interval">連射速度</param>
        /// <param name="defaultInterval">リファレンスとなる連射速度</param>
        public void SetFireInterval(float interval, float defaultInterval, DiffParam diffParam)
        {
            stringBuilder.Clear();

            // Built the same way as the reload time: CheckDigit for the value, and Subtruct with
            // no added "+" for the suffix.
            stringBuilder.Append(CheckDigit(interval));

            // 初期値と差分がある場合は"(+12)"のように表示する
            if(!IsValueEqual(interval, defaultInterval))
            {
                var subtruct = Subtruct(interval, defaultInterval);
                stringBuilder.Append(fontSizeTag);
                stringBuilder.Append("(");
                stringBuilder.Append(subtruct);
                stringBuilder.Append(")");
            }

            _fireIntervalUnit.SetValues(stringBuilder.ToString(), diffParam);
        }

        /// <summary>
        /// 弾丸発射方式のテキスト表示
        /// </summary>
        /// <param name="type">弾丸発射方式</param>
        public void SetFireType(int type)
        {
            // Built on first use and kept in the field, so the message master is read for these
            // texts only once.
            if(_fireTypeDictioary == null)
            {
                _fireTypeDictioary = new Dictionary<int, string>()
                {
                    { (int)FireType.NORMAL, MasterManager.MessageTexts.Find("WEAPON_SHOOTING_NORMAL").Text } ,
                    { (int)FireType.RADIAL_SHOOTING, MasterManager.MessageTexts.Find("WEAPON_SHOOTING_RADIAL").Text } ,
                    { (int)FireType.RANDOM_SHOOTING, MasterManager.MessageTexts.Find("WEAPON_SHOOTING_RANDOM").Text }
                };
            }

            // Values not in the dictionary show a hyphen. This unit is written through SetValue
            // and gets no DiffParam.
            if(_fireTypeDictioary.ContainsKey(type))
            {
                _bulletTypeUnit.SetValue(_fireTypeDictioary[type]);
            }
            else
            {
                _bulletTypeUnit.SetValue(hyphen);
            }
        }

        /// <summary>
        /// 射程距離のテキスト表示
        /// </summary>
        /// <param name="distance">射程距離</param>
        public void SetRangeDistance(string distance)
        {
            _rangeUnit.SetValues(distance);
        }

        /// <summary>
        /// 射程距離のテキスト表示
        /// </summary>
        /// <param name="distance">射程距離</param>
        /// <param name="defaultDistance">リファレンスとなる射程距離</param>
        public void SetRangeDistance(float distance, float defaultDistance)
        {
            // Delegates with DiffParam.noneDiff.
            SetRangeDistance(distance, defaultDistance, DiffParam.noneDiff);
        }

        /// <summary>
        /// 射程距離のテキスト表示
        /// </summary>
        /// <param name="distance">射程距離</param>
        /// <param name="defaultDistance">リファレンスとなる射程距離</param>
        public void SetRangeDistance(float distance, float defaultDistance, DiffParam diffParam)
        {
            stringBuilder.Clear();
            stringBuilder.Append(CheckDigit(distance));

            // 初期値と差分がある場合は"(+12)"のように表示する
            if(!IsValueEqual(distance, defaultDistance))
            {
                // A "+" is written before Subtruct's result, unlike for reload time and fire
                // interval.
                var subtruct = Subtruct(distance, defaultDistance);
                stringBuilder.Append(fontSizeTag);
                stringBuilder.Append("(");
                stringBuilder.Append("+");
                stringBuilder.Append(subtruct);
                stringBuilder.Append(")");
            }

            _rangeUnit.SetValues(stringBuilder.ToString(), diffParam);
        }
    }
}
