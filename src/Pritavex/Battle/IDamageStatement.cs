namespace Pritavex.Battle
{
	/// <summary>
	/// CompleteDamageStatement takes the statement by ref, so the implementer can fill in or
	/// replace the caller's variable. The other methods receive it by value. The two Last
	/// properties hold the most recent applied and received statements.
	/// </summary>
	public interface IDamageStatement
	{
		/// <summary>
		/// ダメージ詳細を完了する.
		/// </summary>
		void CompleteDamageStatement( ref DamageStatement damageStatement );

		/// <summary>
		/// ダメージ詳細を受け取る.
		/// </summary>
		void ReceiveDamageStatement( DamageStatement damageStatement );


		/// <summary>
		/// ターゲットに当たったとき.
		/// </summary>
		void OnHitTarget( DamageStatement damageStatement );


		/// <summary>
		/// 攻撃を受けたとき.
		/// </summary>
		void OnBeHit( DamageStatement damageStatement );

		
		/// <summary>
		/// ターゲットを破壊したとき.
		/// </summary>
		void OnKilledTarget( DamageStatement damageStatement );


		/// <summary>
		/// 倒されたとき.
		/// </summary>
		void OnBeKilled( DamageStatement damageStatement );


		/// <summary>
		/// 破壊したときの声.
		/// </summary>
		void OnKilledVoice( DamageStatement damageStatement );



		/// <summary>
		/// 最後に使用されたダメージ詳細を直接取得する変数.
		/// 参照用にアクセスする場合はこちらを使用すること。
		/// </summary>
		DamageStatement LastAppliedDamageStatement{ get; set; }


		/// <summary>
		/// 最後に受け取ったダメージ詳細を直接取得する変数.
		/// 参照用にアクセスする場合はこちらを使用すること。
		/// </summary>
		DamageStatement LastReceivedDamageStatement{ get; set; }


		/// <summary>
		/// 死亡判定.
		/// </summary>
		bool IsDead{ get; }
	}
}
