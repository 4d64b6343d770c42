namespace Pritavex.Character
{
	/// <summary>
	/// Unity animation events call methods by name, so renaming these breaks triggers set in clips.
	/// </summary>
	public interface IAnimationFxEventListener
	{
		/// <summary>
		/// アニメーション上でチャージの FX トリガ
		/// </summary>
		void FX_Charge();


		/// <summary>
		/// アニメーション上でマズルの FX トリガ
		/// </summary>
		void FX_Muzzle();


		/// <summary>
		/// アニメーション上で弾道の FX トリガ
		/// </summary>
		void FX_Bullet();
	}
}
