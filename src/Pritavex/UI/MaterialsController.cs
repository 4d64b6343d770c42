/*
 * Writes a four-line text for a weapon recipe. The first two lines give each material with the
 * amount required and the amount owned. The last two give the iron scrap and high-tech scrap
 * weights needed and held. Setup reads the recipe from master data and the owned amounts from the
 * game manager at the moment it is called, so it must be called again to show inventory changes.
 */
using System.Linq;
using TMPro;
using UnityEngine;

using Pritavex.Core;
using Pritavex.Item;

namespace Pritavex.UI
{
    /// <summary>
    /// "HangarActions"フックで使用する砲塔パーツのレシピ・所持数の管理クラス
    /// </summary>
    public class MaterialsController : MonoBehaviour
    {
        [SerializeField]
        TextMeshProUGUI _text;

        string _recipeId;

        /// <summary>
        /// 初期化・レシピデータの指定
        /// </summary>
        /// <param name="id">レシピのId</param>
        public void Setup(string id)
        {
            // A null id empties the text but leaves the previously stored recipe id in place.
            if (id == null)
            {
                Clear();
                return;
            }
            _recipeId = id;

            // ハンガーからパーツ製作データ
            var recipe = MasterManager.Instance.WeaponRecipe.Find(_recipeId);

            // ハイテクスクラップと鉄くずの重さを取得
            var ironScrap = (
                from item
                in GameManager.Instance.GetInventoryItems<ItemHumanOtherEntity>().Cast<ItemHumanOtherEntity>()
                where item.ItemId == Const.HOID_IRON_SCRAP
                select item).ToList();
            var hiTechScrap = (
                from item
                in GameManager.Instance.GetInventoryItems<ItemHumanOtherEntity>().Cast<ItemHumanOtherEntity>()
                where item.ItemId == Const.HOID_HIGHTECH_SCRAP
                select item).ToList();
            // Only the first matching inventory entry is read, and it is cast to ItemScrapEntity
            // for its weight. When there is no entry, the weight is 0 t.
            float ironScrapWeight = ironScrap.Count == 0 ? 0.0f : ((ItemScrapEntity)ironScrap[0]).Weight;
            float hiTechScrapWeight = hiTechScrap.Count == 0 ? 0.0f : ((ItemScrapEntity)hiTechScrap[0]).Weight;

            // パーツの名前を砲塔かマテリアルか判断して記入
            // NOTE: ただし(MasterManager.Instance.ItemVehicleWeapons.Dict.ContainsKey(recipe.MaterialB)の記述はunder constructionのマテリアルがmaterials_table.jsonに記入されていないので対策
            string materialAName = MasterManager.Instance.ItemVehicleWeapons.Dict.ContainsKey(recipe.MaterialA) ? MasterManager.Instance.ItemVehicleWeapons.Find(recipe.MaterialA).PublicName
                                                                                                                : MasterManager.Instance.ItemHumanOthers.Find(recipe.MaterialA).PublicName;
            // Material A is looked up among vehicle weapons first and otherwise among other human
            // items. Material B is optional: an empty id gives an empty name.
            string materialBName = string.IsNullOrEmpty(recipe.MaterialB) ? ""
                                                                          : MasterManager.Instance.ItemHumanOthers.Find(recipe.MaterialB).PublicName;

            // Owned counts fall back to 0 for items not held. The scrap weights use fixed-point
            // format, so 1.5 becomes 1.50 under a culture with two decimal digits.
            _text.text = string.Format(
                "{0} {1}/{2}\n" +   // パーツ名 作成に必要なパーツの数 / 所持数
                "{3} {4}/{5}\n" +
                "鉄くず {6:F}t/{7:F}t\n" +          // 作成に必要な鉄くずの重さ / 所持しているの鉄くずの重さ
                "ハイテクスクラップ {8:F}t/{9:F}t",  // 作成に必要なハイテクスクラップの重さ / 所持しているのハイテクスクラップの重さ
                materialAName, recipe.NumA, GameManager.Instance.HasItem(recipe.MaterialA) ? GameManager.Instance.GetItemCount(recipe.MaterialA) : 0,
                materialBName, recipe.NumB, GameManager.Instance.HasItem(recipe.MaterialB) ? GameManager.Instance.GetItemCount(recipe.MaterialB) : 0,
                recipe.IronScrap, ironScrapWeight,
                recipe.HighTechScrap, hiTechScrapWeight
                );
        }

        /// <summary>
        /// マテリアルの項目をクリアする
        /// </summary>
        public void Clear()
        {
            _text.text = "";
        }
    }
}
