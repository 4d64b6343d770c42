/*
 * A flag master where each entry's FlagPatterns array holds one value per setting pattern name,
 * aligned by index with _flagSettingPatterns. GetTargetFlags lists the ids whose value for a
 * pattern is zero or more, and GetFlagPatterns returns a single value, or 0 when the pattern or
 * flag is unknown. With patterns ["A", "B"] and flag F1 holding [1, -1]: GetTargetFlags("B") omits
 * F1, GetFlagPatterns("B", "F1") is -1, and GetFlagPatterns("C", "F1") is 0.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

namespace Garvaren.Master
{
    public class MmFlag : MasterData<MmFlag.Param>
    {
        [Serializable]
        public class Param : IMasterDataParam
        {
            [SerializeField]
            private string _flagId;
            [SerializeField]
            private int[] _flagPatterns;

            public string Id { get { return _flagId; } }
            public string FlagId { get { return _flagId; } }
            public IReadOnlyList<int> FlagPatterns { get { return _flagPatterns; } }

            public Param(string flagId, int[] flagPatterns)
            {
                _flagId = flagId;
                _flagPatterns = flagPatterns;
            }
        }

        /**
         * 設定フラグパターン名リスト
         * OnEnableで外部ツールから取ってくるのはエディター時のみのため、シリアライズ保持で対応するしかない
         */
        [SerializeField]
        private List<string> _flagSettingPatterns = new List<string>();

        /**
         * 設定フラグパターン名リストを返却
         */
        public IReadOnlyList<string> FlagSettingPatterns { get { return _flagSettingPatterns; } }

        /**
         * 指定された設定フラグパターンの対象フラグIDリストを返却
         * @param pattern フラグパターン(FlagManager._ENUM_FLAG_SETTING_PATTERNSのString型に変換して渡してあげてね。とりあえず。)
         * @note このクラスの性質上内部変数を書き換えられると死ぬ
         */
        public List<string> GetTargetFlags(string pattern)
        {
            List<string> res = new List<string>();
            foreach (var item in List)
            {
                // An unknown pattern gives index -1 and an empty result; each entry's array must
                // be at least as long as the pattern list, or the lookup throws.
                int index = _flagSettingPatterns.IndexOf(pattern);
                if (index >= 0 && item.FlagPatterns[index] >= 0)
                {
                    res.Add(item.FlagId);
                }
            }
            return res;
        }

        /**
         * 指定フラグの指定されたフラグパターンの値を返却
         * @param pattern フラグパターン(FlagManager._ENUM_FLAG_SETTING_PATTERNSのString型に変換して渡してあげてね。とりあえず。)
         * @note このクラスの性質上内部変数を書き換えられると死ぬ
         */
        public int GetFlagPatterns(string pattern, string flagId)
        {
            int ret = 0;
            int index = _flagSettingPatterns.IndexOf(pattern);
            if (index >= 0)
            {
                try
                {
                    ret = Find(flagId).FlagPatterns[index];
                }
                catch (IdNotFoundException)
                {
                }
            }
            return ret;
        }
    }
}
