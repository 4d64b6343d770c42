namespace Pritavex.Battle
{
	/// <summary>
	/// Active-time battle contract: advance time, read the wait left, start an action and report
	/// the end of battle.
	/// </summary>
	public interface IBattleManagement
	{
		/// <summary>
		/// 進行時間が経過する. 
		/// </summary>
		/// <param name="advancedTime">進める時間.</param>
		/// <returns>行動ゲージが満たされたかどうか. falseは何もキャラクターの行動ゲージが満たされなかった状態.</returns>
		bool AdvanceActiveTime( float advancedTime );


		/// <summary>
		/// 残りの待ち時間を取得する.
		/// </summary>
		float GetRemainingWaitTime();


		/// <summary>
		/// 実行中かどうか.
		/// </summary>
		bool IsInBattleActionSequence();



		/// <summary>
		/// このキャラクターの行動の諸設定が完了してこの後イベント始動があるときに呼び出すこと。
		/// </summary>
		void RequestBattleAction();

		/// <summary>
		///　戦闘の終わりを通知する.
		/// </summary>
		void ObserveAllThreatsGone();
	}
}
