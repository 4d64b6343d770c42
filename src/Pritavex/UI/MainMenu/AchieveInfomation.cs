/*
 * Fills a battle-record panel with pairs of label and value texts. Initialize stores the menu and
 * cursor references it is given, then calls UpdateAchieve once. UpdateAchieve writes each label
 * from a fixed Japanese text table keyed by TagType. It writes each value from a GameManager
 * integer flag, from SurvivedDay, or from a master-data list count. The values are read only at
 * that moment, so the panel does not refresh by itself when the underlying flags change.
 */
using UnityEngine;
using TMPro;
using System.Collections.Generic;
using Pritavex.Core;

namespace Pritavex.UI.MainMenu
{
    /// <summary>
    /// Each label/value pair of TextMeshProUGUI fields is assigned in the inspector, and every
    /// field is written unconditionally in UpdateAchieve, so any unassigned one throws when the
    /// panel initializes.
    /// </summary>
    public class AchieveInfomation : MonoBehaviour
    {
        // 戦績情報の種類
        private enum TagType
        {
            /// <summary>
            /// Every member is used as a key into _tagNameDictionary by direct indexing, so a
            /// member added here without a matching dictionary entry makes UpdateAchieve throw
            /// KeyNotFoundException.
            /// </summary>
            EXP,        // 最大獲得経験値
            GOLD,       // 最大獲得ゴールド
            ATTACK,     // 与えた最大ダメージ
            DAMAGE,     // 受けた最大ダメージ
            CRITICAL,   // 会心の回数
            ESCAPE,     // 身かわしの回数
            LIVE,       // 生存日数
            TOTAL_GOLD, // 獲得賞金総額
            TOTAL_ENEMY,// モンスター撃破数
            TOTAL_EXP,  // 獲得経験値
            TOTAL_WANTED, // ＷＡＮＴＥＤ撃破数
        }

        // 最大獲得経験値
        [SerializeField]
        [Header("最大獲得経験値タグ")]
        private TextMeshProUGUI _MaxExpTag;

        [SerializeField]
        [Header("最大獲得経験値数値")]
        private TextMeshProUGUI _MaxExpNum;

        // 最大獲得ゴールド
        [SerializeField]
        [Header("最大獲得ゴールドタグ")]
        private TextMeshProUGUI _MaxGoldTag;

        [SerializeField]
        [Header("最大獲得ゴールド数値")]
        private TextMeshProUGUI _MaxGoldNum;

        // 与えた最大ダメージ
        [SerializeField]
        [Header("与えた最大ダメージタグ")]
        private TextMeshProUGUI _MaxAttackTag;

        [SerializeField]
        [Header("与えた最大ダメージ数値")]
        private TextMeshProUGUI _MaxAttackNum;

        // 受けた最大ダメージ
        [SerializeField]
        [Header("受けた最大ダメージタグ")]
        private TextMeshProUGUI _MaxDamageTag;

        [SerializeField]
        [Header("受けた最大ダメージ数値")]
        private TextMeshProUGUI _MaxDamageNum;

        // 会心の回数
        [SerializeField]
        [Header("会心の回数タグ")]
        private TextMeshProUGUI _MaxCriticalTag;

        [SerializeField]
        [Header("会心の回数数値")]
        private TextMeshProUGUI _MaxCriticalNum;

        // 身かわしの回数
        [SerializeField]
        [Header("身かわしの回数タグ")]
        private TextMeshProUGUI _MaxEscapeTag;

        [SerializeField]
        [Header("身かわしの回数数値")]
        private TextMeshProUGUI _MaxEscapeNum;

        // 生存日数
        [SerializeField]
        [Header("生存日数タグ")]
        private TextMeshProUGUI _MaxLiveTag;

        [SerializeField]
        [Header("生存日数数値")]
        private TextMeshProUGUI _MaxLiveNum;

        // 獲得賞金総数
        [SerializeField]
        [Header("獲得賞金総数タグ")]
        private TextMeshProUGUI _TotalGoldTag;

        [SerializeField]
        [Header("獲得賞金総数数値")]
        private TextMeshProUGUI _TotalGoldNum;

        // 通常モンスター撃破数
        [SerializeField]
        [Header("通常モンスター撃破数タグ")]
        private TextMeshProUGUI _TotalEnemyTag;

        [SerializeField]
        [Header("通常モンスター撃破数数値")]
        private TextMeshProUGUI _TotalEnemyNum;

        /// <summary>
        /// Shows the size of the master enemy list beside _TotalEnemyNum, so the panel reads as
        /// defeated count against total entries.
        /// </summary>
        [SerializeField]
        [Header("通常モンスター撃破数数値最大")]
        private TextMeshProUGUI _TotalEnemyMaxNum;

        // 総獲得経験値
        [SerializeField]
        [Header("総獲得経験値タグ")]
        private TextMeshProUGUI _TotalExpTag;

        [SerializeField]
        [Header("総獲得経験値数値")]
        private TextMeshProUGUI _TotalExpNum;

        // WANTED撃破数
        [SerializeField]
        [Header("WANTED撃破数タグ")]
        private TextMeshProUGUI _TotalWantedTag;

        [SerializeField]
        [Header("WANTED撃破数数値")]
        private TextMeshProUGUI _TotalWantedNum;

        /// <summary>
        /// Shows the size of the master WANTED list beside _TotalWantedNum, pairing the defeated
        /// count with the number of entries.
        /// </summary>
        [SerializeField]
        [Header("WANTED撃破数数値最大")]
        private TextMeshProUGUI _TotalWantedMaxNum;

        MenuCursorTarget _previousCursorTarget = null;
        DataMenu _dataMenu = null;
        /// <summary>
        /// Label texts are fixed in code, so the inspector text of each tag field is overwritten on
        /// every update; the TOTAL_WANTED entry uses an ideographic space (U+3000) between its two
        /// words.
        /// </summary>
        Dictionary<TagType, string> _tagNameDictionary = new Dictionary<TagType, string>()
        {
            { TagType.EXP,  "最大獲得経験値"},
            { TagType.GOLD,  "最大獲得ゴールド"},
            { TagType.ATTACK,  "与えた最大ダメージ"},
            { TagType.DAMAGE,  "受けた最大ダメージ"},
            { TagType.CRITICAL,  "会心の回数"},
            { TagType.ESCAPE, "身かわしの回数" },
            { TagType.LIVE,  "生存日数"},
            { TagType.TOTAL_GOLD,  "獲得賞金総額"},
            { TagType.TOTAL_ENEMY,  "通常モンスター撃破数" },
            { TagType.TOTAL_EXP,  "獲得経験値"},
            { TagType.TOTAL_WANTED,  "ＷＡＮＴＥＤ\u3000撃破数"}
        };

        // 初期化
        public void Initialize(DataMenu dataMenu, MenuCursorTarget currentCursor, bool focusFlag)
        {
            // These references are stored before UpdateAchieve runs; UpdateAchieve itself reads
            // neither of them.
            _previousCursorTarget = currentCursor;
            _dataMenu = dataMenu;

            // All values are read once here; calling Initialize again is the only shown way to
            // redraw the numbers.
            UpdateAchieve();
        }

        // 戦績情報の更新処理
        void UpdateAchieve()
        {
            _MaxExpTag.text = _tagNameDictionary[TagType.EXP];
            // Each value is the integer flag converted with ToString, so for example a flag
            // holding 2500 displays as "2500" with no digit grouping.
            _MaxExpNum.text = Singleton<GameManager>.Instance.GetIntegerFlag("SF_ACHIEVEMENT_MAX_EXP").ToString();

            _MaxGoldTag.text = _tagNameDictionary[TagType.GOLD];
            _MaxGoldNum.text = Singleton<GameManager>.Instance.GetIntegerFlag("SF_ACHIEVEMENT_MAX_GOLD").ToString();

            _MaxAttackTag.text = _tagNameDictionary[TagType.ATTACK];
            _MaxAttackNum.text = Singleton<GameManager>.Instance.GetIntegerFlag("SF_ACHIEVEMENT_MAX_DAMAGE_TO_ENEMY").ToString();

            _MaxDamageTag.text = _tagNameDictionary[TagType.DAMAGE];
            _MaxDamageNum.text = Singleton<GameManager>.Instance.GetIntegerFlag("SF_ACHIEVEMENT_MAX_DAMAGE_TO_PLAYER").ToString();

            _MaxCriticalTag.text = _tagNameDictionary[TagType.CRITICAL];
            _MaxCriticalNum.text = Singleton<GameManager>.Instance.GetIntegerFlag("SF_ACHIEVEMENT_CRITICAL_HIT_COUNT").ToString();

            _MaxEscapeTag.text = _tagNameDictionary[TagType.ESCAPE];
            _MaxEscapeNum.text = Singleton<GameManager>.Instance.GetIntegerFlag("SF_ACHIEVEMENT_DODGE_COUNT").ToString();

            _MaxLiveTag.text = _tagNameDictionary[TagType.LIVE];
            // Survival days come from the SurvivedDay property, not from an integer flag like the
            // other rows.
            _MaxLiveNum.text = Singleton<GameManager>.Instance.SurvivedDay.ToString();

            _TotalGoldTag.text = _tagNameDictionary[TagType.TOTAL_GOLD];
            // The total-prize row displays the SF_ACHIEVEMENT_TOTAL_WANTED_REWARD flag.
            _TotalGoldNum.text = Singleton<GameManager>.Instance.GetIntegerFlag("SF_ACHIEVEMENT_TOTAL_WANTED_REWARD").ToString();

            _TotalEnemyTag.text = _tagNameDictionary[TagType.TOTAL_ENEMY];
            _TotalEnemyNum.text = Singleton<GameManager>.Instance.GetIntegerFlag("SF_RECORD_GEKIHA").ToString();
            // The maximum is the count of the master enemy list; for example, 120 entries display
            // as "120" next to the SF_RECORD_GEKIHA value.
            _TotalEnemyMaxNum.text = Singleton<MasterManager>.Instance.Enemies.List.Count.ToString();

            _TotalExpTag.text = _tagNameDictionary[TagType.TOTAL_EXP];
            _TotalExpNum.text = Singleton<GameManager>.Instance.GetIntegerFlag("SF_ACHIEVEMENT_TOTAL_EXP").ToString();

            _TotalWantedTag.text = _tagNameDictionary[TagType.TOTAL_WANTED];
            var wanted= Singleton<GameManager>.Instance.GetIntegerFlag("SF_RECORD_GEKIHA_WANTED");
            _TotalWantedNum.text = wanted.ToString();
            // Same pattern as the enemy row, using the Wanteds master list count as the maximum.
            _TotalWantedMaxNum.text = Singleton<MasterManager>.Instance.Wanteds.List.Count.ToString();
        }

        private void Cancel(int id)
        {
        }
    }
}
