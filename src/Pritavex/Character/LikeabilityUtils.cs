/*
 * Computes a likeability count for a PC id from a progress counter chosen per id, saves it in the
 * flag "SF_LIKEABILITY_RATE_" plus the id, and returns it. Ids not listed in the switch store and
 * return 0.
 */
namespace Pritavex.Character
{
    using UnityEngine;

    using Pritavex.Core;

    /// <summary>
    /// 親密度に関する計算を担当
    /// </summary>
    public static class LikeabilityUtils
    {
        /// <summary>
        /// 親密度計算を行う
        /// </summary>
        /// <param name="pcId">PC ID</param>
        public static int UpdateLikeability(string pcId)
        {
            int count = 0;
            var key = "SF_LIKEABILITY_RATE_" + pcId;
            switch(pcId)
            {
                case "PC000":
                case "PC001":
                case "PC002":
                case "PC003":
                case "PC004":
                case "PC005":
                case "PC006":
                case "DC001":
                    // Integer division; for example, 7 up counts with LIKEABILITY_UP_TURN at 3
                    // give 2.
                    count = GameManager.Instance.GetHumanEntity(pcId).LikeabilityUpCount / Const.GetInt("LIKEABILITY_UP_TURN");
                    break;
                case "PC009":
                    // アイアンガッツの親密度計算は、スクラップと、ネフテク討伐の合計で決まる
                    var scrapCount = Core.GameManager.Instance.GetFloatFlag("SF_SCRAP_COUNT");
                    // The scrap count is a float flag that is floored before the division; for
                    // example, 12.7 scraps with a divisor of 5 give 2, and that number is added to
                    // the nefuteku count unchanged.
                    var scrapAffinity = (Mathf.FloorToInt(scrapCount) == 0) ? 0 : Mathf.FloorToInt(scrapCount) / Const.GetInt("LIKEABILITY_UP_SCRAP_COUNT");
                    var nefutekuCount = Core.GameManager.Instance.GetIntegerFlag("SF_NEFUTEKU_COUNT");
                    count = scrapAffinity + nefutekuCount;
                    break;
                case "PC010":
                    // Money count divided by a constant, using integer division.
                    count = Core.GameManager.Instance.GetIntegerFlag("SF_MOD_MONEY_COUNT") / Const.GetInt("LIKEABILITY_UP_MOD_MANEY");
                    break;
                case "PC011":
                    // アルコールの親密度計算は、配達完了に応じて変化
                    count = Core.GameManager.Instance.GetIntegerFlag(Const.ALCOHOL_DELIVERY_COUNT) * Const.GetInt("LIKEABILITY_UP_PC011_COEFFICIENT");
                    break;
                default:
                    break;
            }

            Core.GameManager.Instance.SetFlag(key, count);

            return count;
        }
    }
}
