/*
 * Grants a quest's rewards one entry at a time: money and experience are queued on their HUD
 * counters and added to the game state, and an item id is handed out through ItemSupplier.
 */
using System.Collections.Generic;
using Pritavex.Core;
using Pritavex.Item;
using Pritavex.Master;
using Pritavex.UI.Hud;

namespace Pritavex.UI {

	/// <summary>
	/// クエスト報酬受け渡しフィールド
	/// </summary>
	public class QuestField
	{
		/// <summary>
		/// クエスト報酬の授与
		/// </summary>
		/// <param name="quest_guide">授与オブジェクト</param>
		public static void GetReward(MmQuestGuide.Param quest_guide) {
			GetRewardList(quest_guide.rewards);
		}

		public static void GetRewardList(IReadOnlyList<MmQuestGuide.Reward> rewards) {
			// A single entry can give money, experience and an item together; zero or empty fields
			// are skipped, and an empty list grants nothing.
			foreach (var reward in rewards)
			{
				// お金を付与
				if (reward.Money > 0) {
					// 獲得したお金を表示する
					Singleton<GoldHudController>.Instance.ReserveShowHud(reward.Money);
					GameManager.Instance.AddGold(reward.Money);
				}
				// 経験値を付与
				if (reward.Exp > 0) {
					// 獲得したexpを表示する
					Singleton<ExpHudController>.Instance.ReserveShowHud(reward.Exp);
					GameManager.Instance.AddExp(reward.Exp, false, false);
				}
				// 物を付与
				if (!string.IsNullOrEmpty(reward.Item)) {
					// アイテムを付与する
					ItemSupplier.Supply(reward.Item, out int itemCount, out ItemEntityBase[] itemEntities);
					ItemSupplier.Accept(0, itemEntities, false);
				}
			}
		}
	}
}
