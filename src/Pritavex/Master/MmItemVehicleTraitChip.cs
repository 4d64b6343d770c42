/*
 * Defines the master table of vehicle trait chips and a lookup from an AI usage pattern name to a
 * per-chip value. The table keeps an ordered list of pattern names, and each chip row keeps an
 * array of values in the same order, so a name's position in the list selects the matching entry
 * in a row's AiPatterns. GetAiPatternsValue finds that position first, then fetches the row by
 * item id through Find.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Pritavex.Core;
using Pritavex.Master;

namespace Pritavex.Master
{
    /// <summary>
    /// トレットチップ_探索者アイテムのデータテーブル
    /// </summary>
    public class MmItemVehicleTraitChip : MasterData<MmItemVehicleTraitChip.Param>
    {
        /// <summary>
        /// Pattern names in column order; each name's index must line up with every row's
        /// AiPatterns array.
        /// </summary>
        [SerializeField]
        List<string> _useItemAiPatterns = new List<string>();

        [Serializable]
        public class Param : IMasterDataParam, IItemMaster
        {
            [SerializeField]
            string _itemId;
            [SerializeField]
            string[] _publicNames;
            [SerializeField]
            string[] _sortNames;
            [SerializeField]
            string _iconFocusName;
            [SerializeField]
            string _iconDefocusName;
            [SerializeField]
            string[] _descriptions;
            [SerializeField]
            int _price;
            [SerializeField]
            UseTiming _useTiming;
            [SerializeField]
            ProcessType _processType;
            /// <summary>
            /// The field initializer runs before the constructor body, so the four-slot array
            /// already exists when param1 to param4 are written into it.
            /// </summary>
            [SerializeField]
            float[] _params = new float[4];
            [SerializeField]
            string[] _aiPatterns;

            public string Id => _itemId;

            public string PublicName => _publicNames[(int)Singleton<GameManager>.Instance.Language];

            public string SortName => _sortNames[(int)Singleton<GameManager>.Instance.Language];

            public string Description => _descriptions[(int)Singleton<GameManager>.Instance.Language];

            public string IconFocusName => _iconFocusName;

            public string IconDefocusName => _iconDefocusName;

            public string ItemId => _itemId;

            public int Price => _price;

            public UseTiming UseTiming => _useTiming;

            public ProcessType ProcessType => _processType;

            public IReadOnlyList<float> Params => _params;

            public IReadOnlyList<string> AiPatterns => _aiPatterns;
            public Param(string itemId, string[] publicNames, string[] sortNames, string iconFocusName,
                string iconDefocusName, string[] descriptions, int price, string useTiming, string processType,
                float param1, float param2, float param3, float param4, string[] aiPatterns)
            {
                _itemId = itemId;
                _publicNames = publicNames;
                _sortNames = sortNames;
                _iconFocusName = iconFocusName;
                _iconDefocusName = iconDefocusName;
                _descriptions = descriptions;
                _price = price;
                // An empty or null timing falls back to 3; otherwise the first character is
                // parsed, so text starting with '1' gives 1.
                _useTiming = (UseTiming)(String.IsNullOrEmpty(useTiming) ? 3 : int.Parse(useTiming.Substring(0, 1)));
                // Process types take two characters, so "05" gives 5 and "12" gives 12; text
                // shorter than two characters throws ArgumentOutOfRangeException.
                _processType = (ProcessType)int.Parse(processType.Substring(0, 2));
                _params[0] = param1;
                _params[1] = param2;
                _params[2] = param3;
                _params[3] = param4;
                _aiPatterns = aiPatterns;
            }
        }

        /// <summary>
        /// AI使用パターンに対応するアイテムの値を取得する
        /// </summary>
        public string GetAiPatternsValue(string itemId, string aiPattern)
        {
            var s = "";
            // With patterns ["A", "B"], asking for "B" gives n = 1, so the result is the chip's
            // AiPatterns[1]; an unknown pattern gives -1 and returns the empty string without
            // touching the table.
            var n = _useItemAiPatterns.IndexOf(aiPattern);
            if (n >= 0)
            {
                // Only a missing item id is swallowed, leaving the empty string; a row whose
                // AiPatterns is shorter than the pattern list still throws.
                try
                {
                    s = Find(itemId).AiPatterns[n];
                }
                catch (IdNotFoundException)
                {
                    // nothing to do.
                }
            }
            return s;
        }
    }
}
