/*
 * Shows one lottery's contents as text. MenuStart calls Initialize, which reads the LotteryData
 * passed in as start-up data. It writes the lottery id, the base item table and each mod table
 * into the serialized text fields. Each table's raw LotRate values become percentages through
 * ItemLotUtils.RateToPercentage and are printed with two decimals, one entry per line. Mod tables
 * fill the title and text slots by position, and unused slots are blanked.
 */
using Garvaren.Master;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Garvaren.Core;
using Garvaren.UI;
using Dogs.Core;
using Dogs.Master;
using Dogs.Item;

namespace Garvaren.UI
{
    /// <summary>
    /// テキストとしてDropAdministrationの<see cref="Dogs.Item.LotteryData"/>表示クラス
    /// </summary>
	public class LotteryDescription : MenuSequenceBase
	{
        /// <summary>
        ///抽選IDテキスト
        /// </summary>
        [SerializeField] MenuText _lotIdTexts;
        /// <summary>
        /// ベースアイテム表示テキスト
        /// </summary>
        [SerializeField] MenuText _baseItmeLotTexts;
        /// <summary>
        /// Title of the base item table; it shows the lottery's Id.
        /// </summary>
        [SerializeField] MenuText _baseItmeLotTitle;

        /// <summary>
        /// Slot i holds the text of mod table i. Mod tables beyond the slot count are not shown.
        /// </summary>
        [SerializeField] MenuText[] _modLotTexts;
        /// <summary>
        /// Titles, paired by index with _modLotTexts.
        /// </summary>
        [SerializeField] MenuText[] _modLotTitles;

       
        public void SetLotId(string id)
        {
            this._lotIdTexts.text = id;
        }

        public void SetBaseItemLot(string items)
        {
            this._baseItmeLotTexts.text = items;
        }

        public void SetBaseItemLot(MmBaseItemLottery.Param baseItemLot, string[] items)
        {
            this._baseItmeLotTitle.SetText(baseItemLot.Id);
            // Rates are collected in ItemLots order, so percentages[i] lines up with items[i].
            // items must not be longer than ItemLots.
            float[] percentages = new float[baseItemLot.ItemLots.Count];
            for (int i = 0; i < percentages.Length; i++)
            {
                percentages[i] = baseItemLot.ItemLots[i].LotRate;
            }
            percentages = ItemLotUtils.RateToPercentage(percentages);
            var text = "";
            for (int i = 0; i < items.Length; i++)
            {
                // For example, the name Sword with a percentage of 12.5 gives the line
                // "Sword(12.50%)".
                text += items[i] + "(" + percentages[i].ToString("F2") + "%)\n";
            }
            SetBaseItemLot(text);
        }

        public void SetModLot(MmModLottery.Param[] mods)
        {
            // One string per mod table. The loop below fills it, and it is passed to
            // SetModLot(string[]).
            var texts = new string[mods.Length];
            // Loops over the title slots rather than the mods, so slots past the mods count are
            // blanked.
            for (int i = 0; i < _modLotTitles.Length; i++)
            {
                if (i < mods.Length)
                {
                    this._modLotTitles[i].SetText(mods[i].Id);
                }
                else
                {
                    this._modLotTitles[i].SetText(string.Empty);
                }
            }

            for (int j = 0; j < mods.Length; j++)
            {
                // Each mod table gets its own percentage conversion, built from its ModRates in
                // order.
                float[] percentages = new float[mods[j].ModRates.Count];
                for (int i = 0; i < mods[j].ModRates.Count; i++)
                {
                    percentages[i] = mods[j].ModRates[i].LotRate;
                }
                percentages = ItemLotUtils.RateToPercentage(percentages);
                var text = "";
                for (int i = 0; i < mods[j].ModRates.Count; i++)
                {
                    var id = mods[j].ModRates[i].ModId;
                    // An empty ModId marks a no-mod outcome. It prints the miss line only at
                    // position 0; empty ids at later positions add no line.
                    if (string.IsNullOrEmpty(id))
                    {
                        if (i == 0)
                        {
                            text += "はずれ (" + percentages[i].ToString("F2") + "%)\n";
                        }
                    }
                    else
                    {
                        if (!MasterManager.MmMod.Dict.ContainsKey(id))
                        {
                            text = "modがマスターに存在しません。 id = " + id;
                        }

                        // Looks up the mod's display name and appends it with its two-decimal
                        // percentage.
                        text += MasterManager.MmMod.Find(mods[j].ModRates[i].ModId).ModNamae + " (" + percentages[i].ToString("F2") + "%)\n";
                    }
                }
                texts[j] = text;
            }
            SetModLot(texts);
        }

        public void SetModLot(string[] mods)
        {
            // Same slot rule as the titles: extra slots are set to empty, and strings beyond the
            // slot count are dropped.
            for (int i = 0; i < _modLotTexts.Length; i++)
            {
                if (i < mods.Length)
                {
                    this._modLotTexts[i].text = mods[i];
                }
                else
                {
                    this._modLotTexts[i].text = "";
                }
            }
        }

        public void SetDescription(LotteryData lotteryData)
        {
            SetLotId(lotteryData.LotId);
            SetBaseItemLot(lotteryData.BaseItemLot, lotteryData.BaseItemNames);
            SetModLot(lotteryData.ModLots);
        }

        public void Initialize ()
        {
            // _startUpData must hold a LotteryData. A non-null value of any other type makes the
            // cast throw before anything is written.
            SetDescription((LotteryData)this._startUpData);
        }

        // ---------------------
        // メニューの呼び出し用メソッド
        // ---------------------
        public void CancelCallBack()
        {
            MenuClose();
        }

        // ---------------------
        // メニューシーケンス
        // ---------------------
        // 0. メニュー初期化
        public override void MenuInitualize()
        {
            Singleton<MenuManager>.Instance.MenuSequenceNext(this, null, null);
        }

		public override void MenuStartWait ()
		{
		}

		// 1. メニュー開始時演出
        public override void MenuStart()
        {
            // Texts are written when the menu starts, so the start-up data set before opening is
            // what the menu shows.
            Initialize();

            Singleton<MenuManager>.Instance.MenuSequenceNext(this, null, null);
        }

        // 3. メニュー表示開始時演出
        public override void MenuIn()
        {
            Singleton<MenuManager>.Instance.MenuSequenceNext(this, null, null);
        }

        // 5. 毎アップデートで呼び出されるメソッド
        public override void MenuUpdate()
        {

        }

        // 6. メニュー終了開始時演出
        public override void MenuEnd()
        {
            Singleton<MenuManager>.Instance.MenuSequenceNext(this, null, null);
        }

        // 7. メニュー表示終了時演出
        public override void MenuOut()
        {
            Singleton<MenuManager>.Instance.MenuSequenceNext(this, null, null);
        }

        // 8. メニュー終了
        public override void MenuFinish()
        {
            Singleton<MenuManager>.Instance.MenuSequenceNext(this, null, null);
        }

        // 9. 2.のキャンセル
        public override void MenuDestroy()
        {
            Singleton<MenuManager>.Instance.MenuSequenceNext(this, null, null);
        }
    }
}
